// In-process stand-in for the engine and its client SDK: the connection states of a context.
using System;

namespace Tobii.Interaction.Client
{
    public enum ConnectionState
    {
        Disconnected = 0,
        Connected = 1
    }

    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(ConnectionState state)
        {
            State = state;
        }

        public ConnectionState State { get; private set; }
    }
}
