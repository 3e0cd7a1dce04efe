/*
 * Runs on the test-module side. It receives test commands written to engine state, queues them,
 * executes them one at a time on a dedicated worker thread, and writes a response for each to the
 * module's response path. RegisterTestModule creates one CommandObserver per module id, whose
 * callback enqueues under a shared lock and signals an AutoResetEvent. Run creates the event and
 * cancellation source and starts the worker. Dispatch goes through a table keyed by TestAction.
 * Dispose cancels, wakes and briefly joins the worker, then tears down observers, modules, queue
 * and event under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Tobii.EyeX.Integration.Framework.Internal;
using Tobii.EyeX.Integration.Framework.TestModule.Internal;
using Tobii.Interaction.Model;

namespace Tobii.EyeX.Integration.Framework.TestModule
{
    // ReSharper disable once InconsistentNaming
    public interface ICommandMessenger : IDisposable
    {
        void RegisterTestModule(ITestModule testModule);
        void Run();
    }

    public class CommandMessenger : DisposableBase, ICommandMessenger
    {
        private readonly IContext _context;
        private readonly Dictionary<string, ICommandObserver> _testModuleCommandObservers = new Dictionary<string, ICommandObserver>();
        /// <summary>
        /// The queue is filled by observer callback threads and drained by the worker, and is only
        /// touched while holding _lockObject.
        /// </summary>
        private readonly Queue<TestCommand> _commands;
        private readonly Dictionary<string, ITestModule> _testModules;
        /// <summary>
        /// Null until Run. An AutoResetEvent releases one wait per Set, so several commands
        /// arriving together can produce one wake-up; the worker therefore drains the whole queue
        /// each time.
        /// </summary>
        private AutoResetEvent _signalNewCommand;
        private CancellationTokenSource _cancellationTokenSource;
        private readonly object _lockObject = new object();
        private Thread _commandThread;

        /// <summary>
        /// Maps each TestAction to the method that executes it. A new action needs an entry here,
        /// otherwise its commands are answered with NotSupported.
        /// </summary>
        private readonly Dictionary<TestAction, Action<CommandMessenger, TestCommand>> _executeCommandActions =
            new Dictionary<TestAction, Action<CommandMessenger, TestCommand>>
            {
                {TestAction.PingTestModule, ( commandMessenger, testCommand) => commandMessenger.ExecutePingTestModuleCommand( testCommand) },
                {TestAction.Click, ( commandMessenger, testCommand) => commandMessenger.ExecuteClickCommand( testCommand ) },
                {TestAction.GetTestModuleState, ( commandMessenger, testCommand) => commandMessenger.ExecuteGetStateCommand( testCommand ) }
            };

        public CommandMessenger(IContext context)
        {
            _context = context;
            _testModules = new Dictionary<string, ITestModule>();
            _commands = new Queue<TestCommand>();
        }

        public void RegisterTestModule(ITestModule testModule)
        {
            lock (_lockObject)
            {
                var testModuleId = testModule.TestModuleId;
                // Registering the same module id again is ignored. The first module stays
                // registered, and the second instance is neither stored nor disposed by this
                // class.
                if (_testModules.ContainsKey(testModuleId))
                    return;

                _testModules.Add(testModuleId, testModule);

                // The observer's event is the only route by which commands for this module reach
                // the queue.
                var commandObserver = new CommandObserver(_context, testModuleId);
                commandObserver.CommandReceived += CommandObserverOnCommandReceived;
                _testModuleCommandObservers.Add(testModuleId, commandObserver);
            }
        }

        public void Run()
        {
            // Commands that arrive before Run are queued without a signal, because the event is
            // still null. They are handled only after a later Set wakes the worker.
            _signalNewCommand = new AutoResetEvent(false);
            _cancellationTokenSource = new CancellationTokenSource();

            StartCommandThread();
        }

        protected override void Dispose(bool isDisposingManagedResources)
        {
            if (isDisposingManagedResources)
            {
                // Cancelling first makes the worker exit at its next check. The Set then frees it
                // if it is blocked in WaitOne.
                _cancellationTokenSource?.Cancel();

                _signalNewCommand?.Set();

                // The join waits at most 100 ms, so a command still running after that does not
                // hold up disposal.
                _commandThread?.Join(100);

                lock (_lockObject)
                {
                    // Observers are unhooked before disposal so no new commands are queued during
                    // teardown. The event goes under the lock too, so a command that was already on
                    // its way finds it gone instead of disposed.
                    foreach (var commandObserver in _testModuleCommandObservers)
                    {
                        commandObserver.Value.CommandReceived -= CommandObserverOnCommandReceived;
                        commandObserver.Value.Dispose();
                    }

                    _testModuleCommandObservers.Clear();

                    foreach (var testModule in _testModules)
                    {
                        // Registered modules are owned here. Disposing the messenger disposes each
                        // of them.
                        testModule.Value.Dispose();
                    }

                    _testModules.Clear();
                    _commands.Clear();

                    _signalNewCommand?.Dispose();
                    _signalNewCommand = null;
                }

                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
            }

            base.Dispose(isDisposingManagedResources);
        }

        private void CommandObserverOnCommandReceived(object sender, TestCommand testCommand)
        {
            HandleNewCommand(testCommand);
        }

        private void HandleNewCommand(TestCommand command)
        {
            // Runs on the observer's callback thread, so it enqueues and signals under the same
            // lock that the worker dequeues under and that Dispose releases the event under.
            lock (_lockObject)
            {
                _commands.Enqueue(command);
                // The null check covers commands that arrive before Run has created the event, and
                // after Dispose has released it.
                _signalNewCommand?.Set();
            }
        }

        private void StartCommandThread()
        {
            var cancellationToken = _cancellationTokenSource.Token;

            _commandThread = new Thread(() =>
            {
                // Cancellation is checked once per wake-up and again before each dequeued command,
                // so a cancelled worker stops without finishing the rest of the queue.
                while (!cancellationToken.IsCancellationRequested)
                {
                    _signalNewCommand.WaitOne();

                    // Commands are executed while this lock is held. A slow ClickItem or
                    // GetTestModuleState therefore makes observer callbacks wait in
                    // HandleNewCommand until the batch is done.
                    lock (_lockObject)
                    {
                        while (_commands.Any())
                        {
                            if (cancellationToken.IsCancellationRequested)
                                return;

                            var testCommand = _commands.Dequeue();
                            // A command whose module is not registered, or whose action has no
                            // entry in the table, is answered with NotSupported instead of
                            // throwing on the worker thread.
                            if (!_testModules.ContainsKey(testCommand.TestModuleId) ||
                                !_executeCommandActions.ContainsKey(testCommand.TestAction))
                            {
                                SendCommandResponse(testCommand, Result.NotSupported);
                            }
                            else
                            {
                                _executeCommandActions[testCommand.TestAction](this, testCommand);
                            }
                        }
                    }
                }
            });
            _commandThread.Start();
        }

        /// <summary>
        /// A ping only proves the module is registered and the worker is running, so it always
        /// answers Success.
        /// </summary>
        private void ExecutePingTestModuleCommand(TestCommand testCommand)
        {
            SendCommandResponse(testCommand, Result.Success);
        }

        private void ExecuteClickCommand(TestCommand testCommand)
        {
            var testModule = _testModules[testCommand.TestModuleId];

            var commandResult = Result.Success;
            try
            {
                testModule.ClickItem(testCommand.TestItem);
            }
            catch (IntegrationException integrationException)
            {
                // A module reports a specific failure by throwing IntegrationException. For
                // example, a result of NotAvailable becomes the response's Result. Any other
                // exception is reported as Error.
                commandResult = integrationException.Result;
            }
            catch (Exception)
            {
                commandResult = Result.Error;
            }
            SendCommandResponse(testCommand, commandResult);
        }

        private void ExecuteGetStateCommand(TestCommand testCommand)
        {
            var testModule = _testModules[testCommand.TestModuleId];

            try
            {
                // On success the item's state string travels back as ResponseData. On failure no
                // state is sent, and ResponseData is empty.
                var moduleState = testModule.GetTestModuleState(testCommand.TestItem);
                SendCommandResponse(testCommand, Result.Success, moduleState);
            }
            catch (IntegrationException integrationException)
            {
                SendCommandResponse(testCommand, integrationException.Result);
            }
            catch (Exception)
            {
                SendCommandResponse(testCommand, Result.Error);
            }
        }

        /// <summary>
        /// The task returned by SetStateAsync is not waited on, so the worker moves to the next
        /// command at once. The client finds this response by its CommandId on the module's
        /// response path.
        /// </summary>
        private void SendCommandResponse(TestCommand command, Result commandResult, string responseData = "" )
        {
            _context.SetStateAsync(StatePaths.GetTestCommandResponsePathForTestModule( command.TestModuleId ),
                new TestCommandResponse(command.CommandId, commandResult, responseData));
        }
    }
}
