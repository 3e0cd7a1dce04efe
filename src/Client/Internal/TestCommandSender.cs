/*
 * Sends one command to a test module by writing it to the module's command state path. It then
 * blocks until the response observer sees a response carrying the same CommandId, or until the
 * token cancels. Each sender is bound to one module id and owns its response observer. Both
 * timeout and failure come back as a TestCommandResponse, not as an exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Tobii.EyeX.Integration.Framework.Internal;
using Tobii.Interaction;
using Tobii.Interaction.Model;

namespace Tobii.EyeX.Integration.Framework.Client.Internal
{
    internal class TestCommandSender : DisposableBase, ITestCommandSender
    {
        private readonly IContext _context;
        private readonly ITestCommandResponseObserver _testCommandResponseObserver;
        private readonly string _commandStatePath;

        public TestCommandSender(IContext context, string testModuleId)
        {
            _context = context;
            _testCommandResponseObserver = new TestCommandResponseObserver(_context, testModuleId);
            _commandStatePath = StatePaths.GetTestCommandPathForTestModule(testModuleId);
        }

        public TestCommandResponse SendCommand(TestCommand command, CancellationToken cancellationToken )
        {
            var tcs = new TaskCompletionSource<TestCommandResponse>();

            // All commands for a module share one response path, so an earlier or foreign response
            // may also arrive here. Only a valid value whose CommandId equals this command's id
            // completes the wait, and TrySetResult ignores any repeat.
            EventHandler<EngineStateValue<TestCommandResponse>> testCommandResponseHandler =
                ( sender, value ) =>
                {
                    if ( value.IsValid && value.Value.CommandId == command.CommandId )
                    {
                        tcs.TrySetResult( value.Value );
                    }
                };

            try
            {
                // The handler is subscribed before the command is written so that a response
                // arriving very quickly is not missed.
                _testCommandResponseObserver.Changed += testCommandResponseHandler;

                // Writing the command is waited on for at most 500 ms. If the write takes longer,
                // the method still goes on to wait for the response. A faulted write throws here
                // and ends up as Error.
                _context.SetStateAsync(_commandStatePath, command).Wait(500);
                // The caller's token bounds this wait; with IntegrationTestClient it cancels after
                // TimeoutMilliSecondsToWaitForResponse (1000 ms by default). Cancellation throws
                // OperationCanceledException, which is reported as Timeout.
                tcs.Task.Wait(cancellationToken);

                return tcs.Task.Result;
            }
            catch (OperationCanceledException)
            {
                return new TestCommandResponse(command.CommandId, Result.Timeout);
            }
            catch (Exception)
            {
               return new TestCommandResponse(command.CommandId, Result.Error);
            }
            finally
            {
                // Unsubscribing on every path keeps handlers from piling up on the shared observer
                // across calls.
                _testCommandResponseObserver.Changed -= testCommandResponseHandler;
            }
        }

        protected override void Dispose(bool isDisposingManagedResources)
        {
            if (isDisposingManagedResources)
            {
                _testCommandResponseObserver.Dispose();
            }

            base.Dispose(isDisposingManagedResources);
        }
    }
}
