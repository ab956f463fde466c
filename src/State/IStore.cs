using System;

namespace AgentDetectionUtility.State
{
    /// <summary>
    /// Interface for a mutable state store
    /// </summary>
    public interface IStore<TState> : IDisposable where TState : class
    {
        /// <summary>
        /// Get the current state
        /// </summary>
        TState GetState();

        /// <summary>
        /// Dispatch an action
        /// </summary>
        void Dispatch(object action);

        /// <summary>
        /// Observe the state of the store
        /// </summary>
        IObservable<TState> ObserveState();
    }
}
