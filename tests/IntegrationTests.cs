/*
 * Checks a CommandMessenger serving registered test modules against IntegrationTestClients, each
 * on its own Host, through the in-process engine, where commands and responses are state writes on
 * per-module paths from StatePaths. StartMessenger registers modules and then calls Run, and
 * NewClient gives each client a 5000 ms response timeout. The private Module records clicks, and
 * its Act turns three items into a NotAvailable IntegrationException, a plain exception and a 3000
 * ms sleep. The tests use these items to check which Result the client reports. WriteCommand
 * bypasses the client to put raw commands on a module's path and read the raw response.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tobii.EyeX.Integration.Framework;
using Tobii.EyeX.Integration.Framework.Client;
using Tobii.EyeX.Integration.Framework.Internal;
using Tobii.EyeX.Integration.Framework.TestModule;
using Tobii.Interaction;
using Tobii.Interaction.Client;
using Xunit;

namespace IntegrationFramework.Tests
{
    /// <summary>
    /// Drives the client and the messenger against each other over the engine stand-in. One
    /// class, so the tests run one after another on the engine that they share.
    /// </summary>
    public class IntegrationTests
    {
        private static readonly string TrayMenu = IntegrationIds.TestModuleId_TrayMenu;
        private static readonly string OpenTray = IntegrationIds.TrayMenu_OpenTray;
        private static readonly string NotAvailableItem = IntegrationIds.TrayMenu_TroubleShoot;
        /// <summary>
        /// Act throws InvalidOperationException for this item, which the tests expect to reach the
        /// client as Result.Error.
        /// </summary>
        private static readonly string FailingItem = IntegrationIds.TrayMenu_Quit;
        /// <summary>
        /// Act sleeps 3000 ms on this item, longer than the 300 ms timeouts that the tests set.
        /// </summary>
        private static readonly string SlowItem = IntegrationIds.TrayMenu_Recalibrate;

        [Fact]
        public void ClientConnectsAndTellsWhenTheConnectionIsDown()
        {
            // The test never enables this host, yet it expects the wait to succeed, so connecting
            // is left to the client.
            var host = new Host();
            using (var client = new IntegrationTestClient(host, "connect"))
            {
                Assert.True(client.TryWaitForConnection(1000));

                // Raises ConnectionStateChanged with Disconnected on the client's own context,
                // which the client is expected to notice within 100 ms.
                host.DisableConnection();
                Assert.False(client.TryWaitForConnection(100));
            }
        }

        [Fact]
        public void AddingPingsTheModuleEachTimeAndTimesOutWhenNothingAnswers()
        {
            using (StartMessenger(new Module()))
            using (var client = NewClient("add"))
            {
                Assert.Equal(Result.Success, client.TryAddTestModule(TrayMenu).Result);
                var again = client.TryAddTestModule(TrayMenu);
                Assert.Equal(Result.Success, again.Result);
                // Command ids are the client id, a colon and a per-client count from 0: the first
                // add was add:0, so this second add is add:1.
                Assert.Equal("add:1", again.CommandId);

                client.TimeoutMilliSecondsToWaitForResponse = 300;
                // The test expects nothing to answer a ping on the tray panel's path, since no
                // module with that id is registered, so the call ends as Timeout after 300 ms.
                Assert.Equal(Result.Timeout, client.TryAddTestModule(IntegrationIds.TestModuleId_TrayPanel).Result);
            }
        }

        [Fact]
        public void ClickRunsTheModuleAndMapsItsFailures()
        {
            var module = new Module();
            using (StartMessenger(module))
            using (var client = NewClient("click"))
            {
                client.TryAddTestModule(TrayMenu);

                Assert.Equal(Result.Success, client.TryClickOnItem(TrayMenu, OpenTray).Result);
                // This is checked right after the call returns, so the click must have run in the
                // module before its response came back.
                Assert.Equal(new[] { OpenTray }, module.Clicks);
                Assert.Equal(Result.NotAvailable, client.TryClickOnItem(TrayMenu, NotAvailableItem).Result);
                // An IntegrationException passes its own Result through, while any other exception
                // from the module is expected to become Result.Error.
                Assert.Equal(Result.Error, client.TryClickOnItem(TrayMenu, FailingItem).Result);
                // This client never added the tray icon module, and the test expects Error rather
                // than a timeout.
                Assert.Equal(Result.Error, client.TryClickOnItem(IntegrationIds.TestModuleId_TrayIcon, OpenTray).Result);
            }
        }

        [Fact]
        public void StateComesBackAsResponseDataAndFailuresCarryNone()
        {
            using (StartMessenger(new Module()))
            using (var client = NewClient("state"))
            {
                client.TryAddTestModule(TrayMenu);

                var state = client.TryGetTestModuleState(TrayMenu, OpenTray);
                Assert.Equal(Result.Success, state.Result);
                Assert.Equal(IntegrationIds.ButtonState_Enabled, state.ResponseData);

                // Each case pairs a module id and an item with the Result expected; none of them
                // should carry response data.
                foreach (var failure in new[]
                {
                    Tuple.Create(TrayMenu, NotAvailableItem, Result.NotAvailable),
                    Tuple.Create(TrayMenu, FailingItem, Result.Error),
                    Tuple.Create(IntegrationIds.TestModuleId_TrayIcon, OpenTray, Result.Error)
                })
                {
                    var response = client.TryGetTestModuleState(failure.Item1, failure.Item2);
                    Assert.Equal(failure.Item3, response.Result);
                    Assert.True(string.IsNullOrEmpty(response.ResponseData));
                }
            }
        }

        [Fact]
        public void MessengerKeepsTheFirstModuleOfAnIdAndAnswersWhatItDoesNotHoldWithNotSupported()
        {
            var first = new Module();
            var second = new Module();
            // Both modules report the same TestModuleId, and the test expects only the first one
            // registered to receive calls.
            using (StartMessenger(first, second))
            using (var client = NewClient("serve"))
            {
                client.TryAddTestModule(TrayMenu);
                client.TryClickOnItem(TrayMenu, OpenTray);
                Assert.Equal(new[] { OpenTray }, first.Clicks);
                Assert.Empty(second.Clicks);

                // 99 is not a TestAction the messenger handles, and the test expects it to answer
                // NotSupported on the tray menu's response path.
                var unknownAction = new TestCommand { CommandId = "serve:action", TestModuleId = TrayMenu, TestAction = (TestAction)99 };
                Assert.Equal(Result.NotSupported, WriteCommand(TrayMenu, unknownAction).Result);

                var panel = IntegrationIds.TestModuleId_TrayPanel;
                // This command goes on the tray menu's path but names the tray panel, and the test
                // waits for the answer on the panel's response path, so the response is expected
                // on the path of the module id inside the command.
                var unknownModule = new TestCommand { CommandId = "serve:module", TestModuleId = panel, TestAction = TestAction.PingTestModule };
                Assert.Equal(Result.NotSupported, WriteCommand(TrayMenu, unknownModule, panel).Result);
            }
        }

        [Fact]
        public void SlowModuleTimesOutAndTheClientGoesOn()
        {
            using (StartMessenger(new Module()))
            using (var client = NewClient("wait"))
            {
                client.TryAddTestModule(TrayMenu);

                client.TimeoutMilliSecondsToWaitForResponse = 300;
                // The slow item sleeps 3000 ms, ten times this timeout.
                Assert.Equal(Result.Timeout, client.TryClickOnItem(TrayMenu, SlowItem).Result);

                client.TimeoutMilliSecondsToWaitForResponse = 10000;
                var next = client.TryClickOnItem(TrayMenu, OpenTray);
                Assert.Equal(Result.Success, next.Result);
                // Ids so far are wait:0 for the add and wait:1 for the slow click, whose late
                // response may still arrive during this wait. The id check shows that the client
                // matched the response to its own command.
                Assert.Equal("wait:2", next.CommandId);
            }
        }

        [Fact]
        public async Task ClientsSharingAModuleEachGetTheirOwnResponses()
        {
            using (StartMessenger(new Module()))
            {
                var clients = Enumerable.Range(0, 3).Select(i => NewClient("share-" + i)).ToList();
                clients.ForEach(client => client.TryAddTestModule(TrayMenu));
                // Three clients send five clicks each, on separate threads and at the same time,
                // all to the one module.
                var results = await Task.WhenAll(clients.Select(client => Task.Run(() =>
                    Enumerable.Range(0, 5).Select(n => client.TryClickOnItem(TrayMenu, OpenTray)).ToList())));

                for (var i = 0; i < clients.Count; i++)
                {
                    Assert.All(results[i], response => Assert.Equal(Result.Success, response.Result));
                    // The counts run from 1 to 5 because each client's add used count 0, and each
                    // client must have kept only the responses to its own ids.
                    Assert.Equal(Enumerable.Range(1, 5).Select(n => "share-" + i + ":" + n), results[i].Select(response => response.CommandId));
                    clients[i].Dispose();
                }
            }
        }

        [Fact]
        public void DisposingEndsTheConnectionAndTheService()
        {
            var module = new Module();
            var clientHost = new Host();
            // Built directly rather than through NewClient so that its host can be checked after
            // disposal.
            var client = new IntegrationTestClient(clientHost, "teardown");
            var messenger = StartMessenger(module);
            client.TryAddTestModule(TrayMenu);

            client.Dispose();
            // The test expects disposing the client to leave its host disconnected.
            Assert.Equal(ConnectionState.Disconnected, clientHost.Context.ConnectionState);

            messenger.Dispose();
            // The test expects disposing the messenger to dispose every module registered with it.
            Assert.True(module.IsDisposed);

            // The application disposes its messenger from a module call while the next command is
            // on its way.
            var quitting = new Module();
            var quittingMessenger = StartMessenger(quitting);
            // Inside ClickItem, the messenger is disposed after 300 ms, from whatever thread the
            // messenger uses to call the module.
            quitting.OnClick = () =>
            {
                Thread.Sleep(300);
                quittingMessenger.Dispose();
            };
            using (var quittingClient = NewClient("teardown-quit"))
            {
                quittingClient.TryAddTestModule(TrayMenu);
                // With 100 ms against the 300 ms sleep, the first click times out, and the second
                // is sent while the first call is still running and the messenger is being
                // disposed.
                quittingClient.TimeoutMilliSecondsToWaitForResponse = 100;
                quittingClient.TryClickOnItem(TrayMenu, OpenTray);
                quittingClient.TryClickOnItem(TrayMenu, OpenTray);
                // Waits up to 5000 ms for the dispose that started inside the module call to reach
                // the module, with the second command still pending.
                Assert.True(SpinWait.SpinUntil(() => quitting.IsDisposed, 5000));
            }

            using (var later = NewClient("teardown-later"))
            {
                later.TimeoutMilliSecondsToWaitForResponse = 300;
                // After the messenger is gone, nothing answers on the tray menu's path, so the add
                // is expected to time out.
                Assert.Equal(Result.Timeout, later.TryAddTestModule(TrayMenu).Result);
            }
        }

        private static CommandMessenger StartMessenger(params ITestModule[] modules)
        {
            var host = new Host();
            host.EnableConnection();
            var messenger = new CommandMessenger(host.Context);
            foreach (var module in modules)
            {
                // Modules are registered in the order given, which the test keeping the first
                // module of an id relies on.
                messenger.RegisterTestModule(module);
            }
            messenger.Run();
            return messenger;
        }

        private static IntegrationTestClient NewClient(string clientId)
        {
            return new IntegrationTestClient(new Host(), clientId) { TimeoutMilliSecondsToWaitForResponse = 5000 };
        }

        /// <summary>
        /// Writes a command straight to a module's command path, as no client would, and waits for
        /// its response on the response path of the given module.
        /// </summary>
        private static TestCommandResponse WriteCommand(string pathModuleId, TestCommand command, string responseModuleId = null)
        {
            var host = new Host();
            host.EnableConnection();
            var responses = new BlockingCollection<TestCommandResponse>();
            // The observer is created and subscribed before the write, because the engine keeps no
            // history and only tells listeners that exist when a value is written.
            using (var observer = new EngineStateObserver<TestCommandResponse>(host.Context,
                StatePaths.GetTestCommandResponsePathForTestModule(responseModuleId ?? pathModuleId)))
            {
                observer.Changed += (sender, value) => responses.Add(value.Value);
                // Per IContext, the write's task completes once every observer of the command path
                // has been told, and it faults if the context is not connected.
                host.Context.SetStateAsync(StatePaths.GetTestCommandPathForTestModule(pathModuleId), command).Wait();
                TestCommandResponse response;
                // The response is taken within 5000 ms and must carry the same CommandId as the
                // command written.
                Assert.True(responses.TryTake(out response, 5000));
                Assert.Equal(command.CommandId, response.CommandId);
                return response;
            }
        }

        /// <summary>
        /// The application's tray menu module: one item is not available, one fails, one is slow.
        /// </summary>
        private class Module : ITestModule
        {
            public readonly List<string> Clicks = new List<string>();
            /// <summary>
            /// Set by Dispose and polled by SpinWait.SpinUntil in the teardown test.
            /// </summary>
            public bool IsDisposed;
            /// <summary>
            /// Run on every click after the item is recorded and before Act, so a test can act in
            /// the middle of a module call.
            /// </summary>
            public Action OnClick;

            public string TestModuleId
            {
                get { return TrayMenu; }
            }

            public void ClickItem(string item)
            {
                // The item is recorded before Act, so failing and slow items still show up in
                // Clicks.
                Clicks.Add(item);
                OnClick?.Invoke();
                Act(item);
            }

            public string GetTestModuleState(string item)
            {
                // Act runs first, so a failing item throws instead of returning a state; every
                // other item reports Enabled.
                Act(item);
                return IntegrationIds.ButtonState_Enabled;
            }

            public void Dispose()
            {
                IsDisposed = true;
            }

            /// <summary>
            /// Shared by clicks and state queries so that both map the same items to the same
            /// outcomes; any other item returns at once.
            /// </summary>
            private static void Act(string item)
            {
                if (item == NotAvailableItem)
                {
                    throw new IntegrationException(Result.NotAvailable);
                }
                if (item == FailingItem)
                {
                    throw new InvalidOperationException();
                }
                if (item == SlowItem)
                {
                    Thread.Sleep(3000);
                }
            }
        }
    }
}
