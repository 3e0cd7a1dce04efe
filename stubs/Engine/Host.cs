// In-process stand-in for the engine and its client SDK: every Host in this process talks to the
// one engine below, which keeps no history and tells observers of a path on its own thread, in
// the order the values were written.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Tobii.Interaction.Client;
using Tobii.Interaction.Model;

namespace Tobii.Interaction
{
    public class Host
    {
        private readonly EngineContext _context = new EngineContext();

        public IContext Context
        {
            get { return _context; }
        }

        public void EnableConnection()
        {
            _context.SetConnectionState(ConnectionState.Connected);
        }

        public void DisableConnection()
        {
            _context.SetConnectionState(ConnectionState.Disconnected);
        }
    }

    public interface IEngineStateObserver<T>
    {
        event EventHandler<EngineStateValue<T>> Changed;
    }

    public class EngineStateValue<T>
    {
        public EngineStateValue(bool isValid, T value)
        {
            IsValid = isValid;
            Value = value;
        }

        public bool IsValid { get; private set; }
        public T Value { get; private set; }
    }

    /// <summary>
    /// Raises Changed for each value written to one state path after it was created, until disposed.
    /// </summary>
    public class EngineStateObserver<T> : DisposableBase, IEngineStateObserver<T>
    {
        private readonly Engine.Listener _listener;

        public EngineStateObserver(IContext context, string statePath)
        {
            _listener = Engine.Listen(context, statePath, Tell);
        }

        public event EventHandler<EngineStateValue<T>> Changed;

        private void Tell(string json)
        {
            var value = default(T);
            try
            {
                value = JsonSerializer.Deserialize<T>(json);
            }
            catch (JsonException)
            {
            }

            Changed?.Invoke(this, new EngineStateValue<T>(value != null, value));
        }

        protected override void Dispose(bool isDisposingManagedResources)
        {
            if (isDisposingManagedResources)
            {
                Engine.Forget(_listener);
            }

            base.Dispose(isDisposingManagedResources);
        }
    }

    internal class EngineContext : IContext
    {
        private volatile ConnectionState _connectionState;

        public ConnectionState ConnectionState
        {
            get { return _connectionState; }
        }

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        public void SetConnectionState(ConnectionState state)
        {
            _connectionState = state;
            ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs(state));
        }

        public Task SetStateAsync(string statePath, object value)
        {
            if (_connectionState != ConnectionState.Connected)
            {
                return Task.FromException(new InvalidOperationException("The context is not connected to the engine."));
            }

            return Engine.Write(statePath, JsonSerializer.Serialize(value));
        }
    }

    internal static class Engine
    {
        internal class Listener
        {
            public IContext Context;
            public string StatePath;
            public Action<string> Tell;
        }

        private static readonly List<Listener> Listeners = new List<Listener>();
        private static readonly BlockingCollection<Action> Deliveries = StartEngineThread();

        public static Listener Listen(IContext context, string statePath, Action<string> tell)
        {
            var listener = new Listener { Context = context, StatePath = statePath, Tell = tell };
            lock (Listeners)
            {
                Listeners.Add(listener);
            }
            return listener;
        }

        public static void Forget(Listener listener)
        {
            lock (Listeners)
            {
                Listeners.Remove(listener);
            }
        }

        public static Task Write(string statePath, string json)
        {
            var told = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Listener[] listeners;
            lock (Listeners)
            {
                listeners = Listeners.Where(listener => listener.StatePath == statePath).ToArray();
            }

            Deliveries.Add(() =>
            {
                foreach (var listener in listeners)
                {
                    bool live;
                    lock (Listeners)
                    {
                        live = Listeners.Contains(listener);
                    }
                    if (live && listener.Context.ConnectionState == ConnectionState.Connected)
                    {
                        listener.Tell(json);
                    }
                }
                told.SetResult(true);
            });
            return told.Task;
        }

        private static BlockingCollection<Action> StartEngineThread()
        {
            var deliveries = new BlockingCollection<Action>();
            new Thread(() =>
            {
                foreach (var delivery in deliveries.GetConsumingEnumerable())
                {
                    delivery();
                }
            }) { IsBackground = true, Name = "Engine" }.Start();
            return deliveries;
        }
    }
}
