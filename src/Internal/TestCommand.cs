namespace Tobii.EyeX.Integration.Framework.Internal
{
    /// <summary>
    /// Test action
    /// </summary>
    public enum TestAction
    {
        /// <summary>
        /// Numeric values are part of the serialized command, so existing values must stay fixed.
        /// </summary>
        PingTestModule = 0,
        Click = 1,
        GetTestModuleState = 2 
    }

    /// <summary>
    /// Test command containing the command id,
    /// the test module id and the action to be performed.
    /// </summary>
    public class TestCommand
    {
        /// <summary>
        /// Plain settable properties so the command can round-trip through engine state
        /// serialization. Command ids must be unique per client because responses are matched on
        /// them.
        /// </summary>
        public string CommandId { get; set; }
        public string TestModuleId { get; set; }
        public TestAction TestAction { get; set; }
        public string TestItem { get; set; }
    }

    /// <summary>
    /// Test command response containing the command id and the result.
    /// </summary>
    public class TestCommandResponse
    {
        /// <summary>
        /// Parameterless constructor for deserialization from engine state.
        /// </summary>
        public TestCommandResponse() { }

        /// <summary>
        /// Response data stays null unless a caller supplies it.
        /// </summary>
        public TestCommandResponse(string commandId, Result result, string responseData = null)
        {
            CommandId = commandId;
            Result = result;
            ResponseData = responseData;
        }

        public string CommandId { get; set; }
        public Result Result { get; set; }
        /// <summary>
        /// Carries item state on a successful state query; otherwise empty or null.
        /// </summary>
        public string ResponseData { get; set; }
    }
}
