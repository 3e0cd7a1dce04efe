// In-process stand-in for the engine and its client SDK: the context that a Host hands out and
// the disposable base that the library's classes derive from.
using System;
using System.Threading.Tasks;
using Tobii.Interaction.Client;

namespace Tobii.Interaction.Model
{
    /// <summary>
    /// A host's view of the engine: its connection and the writes it makes to engine state.
    /// </summary>
    public interface IContext
    {
        ConnectionState ConnectionState { get; }
        event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Completes once every observer of the path has been told; faulted when not connected.
        /// </summary>
        Task SetStateAsync(string statePath, object value);
    }

    public abstract class DisposableBase : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposingManagedResources)
        {
        }
    }
}
