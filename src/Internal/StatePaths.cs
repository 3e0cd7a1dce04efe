/*
 * Builds the engine state paths both sides use. Client and test module each append the module id
 * to a fixed command or response prefix, giving each module its own pair of paths.
 */
namespace Tobii.EyeX.Integration.Framework.Internal
{
    static class StatePaths
    {
        public const string IntegrationTestCommandPath = "signal.integrationtest.command";
        public const string IntegrationTestCommandResponsePath = "signal.integrationtest.response";

        public static string GetTestCommandResponsePathForTestModule(string testModuleId)
        {
            // For the module id TrayPanel, this returns signal.integrationtest.response.TrayPanel.
            return IntegrationTestCommandResponsePath + "." + testModuleId;
        }

        public static string GetTestCommandPathForTestModule(string testModuleId)
        {
            return IntegrationTestCommandPath + "." + testModuleId;
        }
    }
}
