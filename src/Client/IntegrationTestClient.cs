using System;
using System.Collections.Generic;
using System.Threading;
using Tobii.EyeX.Integration.Framework.Client.Internal;
using Tobii.EyeX.Integration.Framework.Internal;
using Tobii.Interaction;
using Tobii.Interaction.Client;
using Tobii.Interaction.Model;

namespace Tobii.EyeX.Integration.Framework.Client
{
    /// <summary>
    /// This class is responsible for all test interactions between
    /// a test framework and the integration framework.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class IntegrationTestClient : DisposableBase, IIntegrationTestClient
    {
        private readonly string _clientId;
        private readonly IContext _context;
        private int _commandTicketId;
        private readonly Host _host;
        private readonly Dictionary<string, ITestCommandSender> _testCommandSenders = new Dictionary<string, ITestCommandSender>();

        /// <summary>
        /// Creates an instance of the <see cref="IntegrationTestClient"/> class.
        /// </summary>
        /// <param name="host">The host acting as an engine</param>
        /// <param name="clientId">The client id of this client used as prefix for command ids</param>
        public IntegrationTestClient( Host host, string clientId )
        {
            _clientId = clientId;
            _host = host;
            _host.EnableConnection();
            _context = _host.Context;
            // Default wait for a response is one second.
            TimeoutMilliSecondsToWaitForResponse = 1000;
        }

        /// <summary>
        /// Subscribes before checking the current state, so a connection made between the check and
        /// the wait is not missed.
        /// </summary>
        public bool TryWaitForConnection(int timeoutMs)
        {
            using (var connectEvent = new AutoResetEvent(false))
            {
                EventHandler<ConnectionStateChangedEventArgs> connectionHandler =
                    (sender, state) =>
                    {
                        if (state.State == ConnectionState.Connected)
                        {
                            connectEvent.Set();
                        }
                    };

                _context.ConnectionStateChanged += connectionHandler;

                if (_context.ConnectionState == ConnectionState.Connected)
                {
                    _context.ConnectionStateChanged -= connectionHandler;
                    return true;
                }

                var didConnect = connectEvent.WaitOne(timeoutMs);

                _context.ConnectionStateChanged -= connectionHandler;

                return didConnect;
            }
        }

        /// <summary>
        /// The timeout time to wait for a command response in milliseconds
        /// </summary>
        public int TimeoutMilliSecondsToWaitForResponse { get; set; }

        /// <summary>
        /// Tries to add a test module to the integration framework
        /// </summary>
        /// <param name="testModuleId">The test module id</param>
        /// <returns>The test command response</returns>
        public TestCommandResponse TryAddTestModule(string testModuleId)
        {
            // Commands to a module id that was never added return Error without touching the
            // engine.
            if ( !_testCommandSenders.ContainsKey( testModuleId ) )
            {
                // Only need one test sender and receiver per test module.
                var testCommandSender = new TestCommandSender(_context, testModuleId);
                _testCommandSenders.Add( testModuleId, testCommandSender );
            }
            // Adding is idempotent; every call pings again, so a missing module shows up as a
            // timeout.
            return TryPingTestModule(testModuleId);
        }

        /// <summary>
        /// Tries to click an item in a test module
        /// </summary>
        /// <param name="testModuleId">The test module id</param>
        /// <param name="itemName">The item nane</param>
        /// <returns>The test command response</returns>
        public TestCommandResponse TryClickOnItem(string testModuleId, string itemName)
        {
            var command = new TestCommand
            {
                TestAction = TestAction.Click,
                TestModuleId = testModuleId,
                CommandId = CreateCommandId(),
                TestItem = itemName
            };

            return SendCommand( command );
        }

        public TestCommandResponse TryGetTestModuleState(string testModuleId, string testItem)
        {
            var command = new TestCommand
            {
                TestAction = TestAction.GetTestModuleState,
                TestModuleId = testModuleId,
                CommandId = CreateCommandId(),
                TestItem = testItem
            };

            return SendCommand(command);
        }

        private TestCommandResponse SendCommand(TestCommand command)
        {
            // No sender exists for this id, so TryAddTestModule was never called for it.
            if (!_testCommandSenders.ContainsKey(command.TestModuleId))
            {
                return new TestCommandResponse(command.CommandId, Result.Error);
            }

            // The token expires after the configured timeout. Its cancellation surfaces as a
            // Timeout result in the sender.
            using (var cts = new CancellationTokenSource(TimeoutMilliSecondsToWaitForResponse))
            {
                return _testCommandSenders[command.TestModuleId].SendCommand(command, cts.Token);
            }
        }

        /// <summary>
        /// Disposes the instance
        /// </summary>
        /// <param name="isDisposingManagedResources">If set to true, managed resources are disposed</param> 
        protected override void Dispose(bool isDisposingManagedResources)
        {
            if (isDisposingManagedResources)
            {
                foreach (var testModuleCommandSender in _testCommandSenders)
                {
                    testModuleCommandSender.Value.Dispose();
                }
                _testCommandSenders.Clear();
                _host.DisableConnection();
            }

            base.Dispose(isDisposingManagedResources);
        }

        /// <summary>
        /// Creates a test command ping request.
        /// Sends the request to a test module and returns the test command response
        /// </summary>
        /// <param name="testModuleId">The test module id to send the command to</param>
        /// <returns>The test command response</returns>
        private TestCommandResponse TryPingTestModule( string testModuleId )
        {
            var command = new TestCommand
            {
                TestAction = TestAction.PingTestModule,
                TestModuleId = testModuleId,
                CommandId = CreateCommandId()
            };

            return SendCommand( command );
        }

        private string CreateCommandId()
        {
            // Ids follow the pattern "clientId:n". For example, client "T1" produces "T1:0", then
            // "T1:1". Clients with different ids can share a module without their responses
            // matching each other's commands.
            return _clientId + ":" + _commandTicketId++;
        }
    }
}
