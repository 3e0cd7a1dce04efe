/*
 * Adapts an EngineStateObserver on one module's command state path into a plain CommandReceived
 * event, dropping values that are invalid or null. CommandMessenger subscribes to the event and
 * disposes the observer.
 */
using System;
using Tobii.EyeX.Integration.Framework.Internal;
using Tobii.Interaction;
using Tobii.Interaction.Model;

namespace Tobii.EyeX.Integration.Framework.TestModule.Internal
{
    // ReSharper disable once InconsistentNaming
    public interface ICommandObserver : IDisposable
    {
        event EventHandler<TestCommand> CommandReceived;
    }

    internal class CommandObserver : DisposableBase, ICommandObserver
    {
        public event EventHandler<TestCommand> CommandReceived;

        private EngineStateObserver<TestCommand> _commandObserver;

        public CommandObserver(IContext context, string testModuleId)
        {
            _commandObserver = new EngineStateObserver<TestCommand>(context, StatePaths.GetTestCommandPathForTestModule(testModuleId));
            _commandObserver.Changed += CommandObserverOnChanged;
        }

        private void CommandObserverOnChanged(object sender, EngineStateValue<TestCommand> engineStateValue)
        {
            if (engineStateValue.IsValid && engineStateValue.Value != null)
            {
                // Raised on the engine observer's callback thread. Subscribers must not assume the
                // worker or UI thread.
                CommandReceived?.Invoke( this, engineStateValue.Value );
            }
        }

        protected override void Dispose(bool isDisposingManagedResources)
        {
            if (isDisposingManagedResources)
            {
                if (_commandObserver != null)
                {
                    // Unhooking before disposing keeps a late state change from reaching this
                    // object during teardown. Nulling the field makes a second Dispose call do
                    // nothing here.
                    _commandObserver.Changed -= CommandObserverOnChanged;
                }

                _commandObserver?.Dispose();
                _commandObserver = null;
            }

            base.Dispose(isDisposingManagedResources);
        }
    }
}
