/*
 * Observes the engine state where one test module's command responses are written. The subclass
 * only derives that state path from the module id, and the interface lets TestCommandSender
 * subscribe to changes through it.
 */
using System;
using Tobii.EyeX.Integration.Framework.Internal;
using Tobii.Interaction;
using Tobii.Interaction.Model;

namespace Tobii.EyeX.Integration.Framework.Client.Internal
{
    // ReSharper disable once InconsistentNaming
    public interface ITestCommandResponseObserver : IDisposable, IEngineStateObserver<TestCommandResponse>
    {
    }

    public class TestCommandResponseObserver : EngineStateObserver<TestCommandResponse>, ITestCommandResponseObserver
    {
        public TestCommandResponseObserver( IContext context, string testModuleId ) : base( context, StatePaths.GetTestCommandResponsePathForTestModule( testModuleId ) )
        {
        }
    }
}
