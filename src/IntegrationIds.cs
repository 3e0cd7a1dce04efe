/*
 * Holds the string identifiers, grouped by region, that test code and test modules must agree on:
 * module ids, window and button item names, and state strings. Matching is by exact text, so
 * changing a value here changes what goes over engine state. The fields are static readonly rather
 * than const, so they cannot serve as switch case labels or attribute arguments.
 */
namespace Tobii.EyeX.Integration.Framework
{
    // ReSharper disable once InconsistentNaming
    public static class IntegrationIds
    {
        #region Test Module Ids
        /// <summary>
        /// When a value is used as a module id, StatePaths makes it the last segment of the command
        /// and response paths. For example, TrayPanel gives
        /// signal.integrationtest.command.TrayPanel. It must therefore equal, character for
        /// character, the TestModuleId that the registered module reports, or the command has no
        /// observer to receive it.
        /// </summary>
        public static readonly string TestModuleId_TrayApplication = "TrayApplication";
        public static readonly string TestModuleId_TrayPanel = "TrayPanel";
        public static readonly string TestModuleId_TrayIcon = "TrayIcon";
        public static readonly string TestModuleId_TrayMenu = "TrayMenu";
        public static readonly string TestModuleId_SoftwareUpdate = "SoftwareUpdate";
        public static readonly string TestModuleId_SettingsAboutTab = "SettingsAboutTab";
        #endregion

        #region Window State Ids

        /// <summary>
        /// Window names sit in their own region. They are item names, passed with a module id
        /// rather than used as module ids themselves.
        /// </summary>
        public static readonly string TrayApplication_CheckForUpdatesWindow = "CheckForUpdatesWindow";
        public static readonly string TrayApplication_TrayPanelWindow = "TrayPanelWindow";
        public static readonly string TrayApplication_ProfilesWindow = "ProfilesWindow";
        public static readonly string TrayApplication_GamesAndAppsWindow = "GamesAndAppsWindow";
        public static readonly string TrayApplication_OobWindow = "OobWindow";
        #endregion

        #region Tray Panel Ids

        /// <summary>
        /// Item names only need to be distinct within one module. SetupDisplay appears here and
        /// again in the tray menu region without clashing, because the module id separates them.
        /// </summary>
        public static readonly string TrayPanel_OpenProfilesViewButton = "OpenProfilesView";
        public static readonly string TrayPanel_CreateNewProfileButton = "CreateNewProfile";
        public static readonly string TrayPanel_SettingsButton = "Settings";
        public static readonly string TrayPanel_GazeTraceButton = "GazeTrace";
        public static readonly string TrayPanel_GuestCalibrationButton = "GuestCalibration";
        public static readonly string TrayPanel_SetupDisplayButton = "SetupDisplay";
        public static readonly string TrayPanel_EnableDisableEyeTrackingButton = "EnableDisableEyeTracking";
        #endregion

        #region Tray Menu Ids

        public static readonly string TrayMenu_Quit = "Quit";
        public static readonly string TrayMenu_OpenTray = "OpenTray";
        /// <summary>
        /// The value NewCalibration differs from the member name. The string, not the field name,
        /// is what the module receives.
        /// </summary>
        public static readonly string TrayMenu_CreateNewProfile = "NewCalibration";
        public static readonly string TrayMenu_Recalibrate = "Recalibrate";
        public static readonly string TrayMenu_SetupDisplay = "SetupDisplay";
        public static readonly string TrayMenu_TroubleShoot = "TroubleShoot";

        #endregion

        #region Tray Icon Ids

        /// <summary>
        /// The tray icon region has a single item. Its possible states are the TrayIconEdiState
        /// values further down.
        /// </summary>
        public static readonly string TrayIcon_Edi = "Edi";
        #endregion

        #region games and apps
        /// <summary>
        /// Two values in this region contain a dot. That does not matter for an item name, which
        /// travels inside the command as TestItem. A dot in a module id, by contrast, would add an
        /// extra segment to the state path.
        /// </summary>
        public static readonly string TrayPanel_GamesAndExperienceButton = "GamesAndExperience";
        public static readonly string TrayPanel_MessageBoardButton = "MessageBoard";
        public static readonly string TrayPanel_GameHubDownloadButton = "GameHubDownload";
        public static readonly string TrayPanel_GameAppsTobiiGamingButton = "Tobii.com";
        public static readonly string TrayPanel_StartIntroButton = "Intro";
        public static readonly string TrayPanel_StartOverviewButton = "Overview";
        public static readonly string TrayPanel_DynavoxGazePointButton = "DynavoxGazePoint";
        public static readonly string TrayPanel_OverwolfButton = "Overwolf.com";
        public static readonly string TrayPanel_Message = "Message";
        #endregion

        #region Software Update

        /// <summary>
        /// Software update items are sent together with the SoftwareUpdate module id from the first
        /// region.
        /// </summary>
        public static readonly string SoftwareUpdate_InstallButton = "Install";
        public static readonly string SoftwareUpdate_CloseButton = "Close";
        #endregion


        #region Settings Page About

        /// <summary>
        /// Settings about-tab items go with the SettingsAboutTab module id. Troubleshoot here
        /// differs in case from the tray menu's TroubleShoot, and exact matching treats them as
        /// different strings.
        /// </summary>
        public static readonly string Settings_CheckForUpdates = "CheckForUpdates";
        public static readonly string Settings_Troubleshoot = "Troubleshoot";
        public static readonly string Settings_BetaFeedback = "BetaFeedback";
        public static readonly string Settings_Reset = "Reset";
        #endregion

        #region Button states

        /// <summary>
        /// Unknown and NotAvailable also occur in the Edi and window state regions. A bare state
        /// string therefore doesn't show which set it came from, so compare it with the constant of
        /// the set the queried item belongs to.
        /// </summary>
        public static readonly string ButtonState_Unknown = "Unknown";
        public static readonly string ButtonState_Enabled = "Enabled";
        public static readonly string ButtonState_Disabled = "Disabled";
        public static readonly string ButtonState_NotAvailable = "NotAvailable";
        #endregion

        #region Tray Icon EDI states

        /// <summary>
        /// Edi states are distinct text values apart from Unknown, which is shared with the button
        /// states.
        /// </summary>
        public static readonly string TrayIconEdiState_Unknown = "Unknown";
        public static readonly string TrayIconEdiState_NoGaze = "NoGaze";
        public static readonly string TrayIconEdiState_RightEye = "RightEye";
        public static readonly string TrayIconEdiState_LeftEye = "LeftEye";
        public static readonly string TrayIconEdiState_BothEyes = "BothEyes";
        public static readonly string TrayIconEdiState_Attentive = "Attentive";
        public static readonly string TrayIconEdiState_Loading = "Loading";
        public static readonly string TrayIconEdiState_TobiiApp = "TobiiApp";
        public static readonly string TrayIconEdiState_Greeting = "Greeting";
        #endregion

        #region WindowVisibilityStates
        /// <summary>
        /// Window visibility states reuse NotAvailable, the same text as ButtonState_NotAvailable.
        /// </summary>
        public static readonly string WindowState_NotAvailable = "NotAvailable";
        public static readonly string WindowState_Visible = "Visible";
        public static readonly string WindowState_NotVisible = "NotVisible";
        #endregion
    }
}
