/*
 * Runs both sides of an integration test in one process and prints each response. The application
 * side connects its Host, registers a TrayMenuModule with a CommandMessenger and starts it with
 * Run. The test side builds an IntegrationTestClient on a second Host, waits for the connection,
 * adds the tray menu module, then clicks items and reads their states.
 */
using System;
using Tobii.EyeX.Integration.Framework;
using Tobii.EyeX.Integration.Framework.Client;
using Tobii.EyeX.Integration.Framework.Internal;
using Tobii.EyeX.Integration.Framework.TestModule;
using Tobii.Interaction;

namespace Example
{
    /// <summary>
    /// Plays both callers of the library: the application under test, which serves its tray menu
    /// module, and the test framework, which drives it.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The application's part.
            var applicationHost = new Host();
            applicationHost.EnableConnection();
            var commandMessenger = new CommandMessenger(applicationHost.Context);
            commandMessenger.RegisterTestModule(new TrayMenuModule());
            commandMessenger.Run();

            // The test framework's part.
            var client = new IntegrationTestClient(new Host(), "Example");
            Console.WriteLine("Connected: " + client.TryWaitForConnection(1000));

            var trayMenu = IntegrationIds.TestModuleId_TrayMenu;
            Print(client.TryAddTestModule(trayMenu));
            Print(client.TryClickOnItem(trayMenu, IntegrationIds.TrayMenu_OpenTray));
            Print(client.TryClickOnItem(trayMenu, IntegrationIds.TrayMenu_Recalibrate));
            // TrayMenuModule throws IntegrationException with Result.NotAvailable for this item,
            // and the tests expect the client to report that as NotAvailable.
            Print(client.TryClickOnItem(trayMenu, IntegrationIds.TrayMenu_TroubleShoot));
            Print(client.TryGetTestModuleState(trayMenu, IntegrationIds.TrayMenu_OpenTray));
            Print(client.TryGetTestModuleState(trayMenu, IntegrationIds.TrayMenu_TroubleShoot));
            // This client never added the tray panel module, and the tests expect a click on a
            // module the client has not added to come back as Result.Error.
            Print(client.TryClickOnItem(IntegrationIds.TestModuleId_TrayPanel, IntegrationIds.TrayPanel_SettingsButton));

            client.Dispose();
            commandMessenger.Dispose();
        }

        private static void Print(TestCommandResponse response)
        {
            // The tests expect ResponseData to be filled only for a state query that succeeds, and
            // to be empty or null otherwise.
            Console.WriteLine(response.CommandId + " " + response.Result + " " + response.ResponseData);
        }
    }

    /// <summary>
    /// The application's tray menu: troubleshooting is not available, every other item is enabled.
    /// </summary>
    internal class TrayMenuModule : ITestModule
    {
        public string TestModuleId
        {
            get { return IntegrationIds.TestModuleId_TrayMenu; }
        }

        public void ClickItem(string item)
        {
            if (item == IntegrationIds.TrayMenu_TroubleShoot)
            {
                throw new IntegrationException(Result.NotAvailable);
            }
        }

        public string GetTestModuleState(string item)
        {
            // Any item other than troubleshooting reports as enabled, including items the module
            // does not know.
            return item == IntegrationIds.TrayMenu_TroubleShoot
                ? IntegrationIds.ButtonState_NotAvailable
                : IntegrationIds.ButtonState_Enabled;
        }

        public void Dispose()
        {
        }
    }
}
