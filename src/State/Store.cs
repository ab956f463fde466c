using System;
using System.Reactive.Linq;

namespace AgentDetectionUtility.State.AgentSupportTool.State
{
    /// <summary>
    /// <see cref="IStore{TState}"/> over the Fluxor dispatcher and feature state.
    /// </summary>
    public class Store<TState> : IStore<TState> where TState : class
    {
        private readonly Fluxor.IDispatcher _dispatcher;
        private readonly Fluxor.IState<TState> _state;

        public Store(Fluxor.IDispatcher dispatcher, Fluxor.IState<TState> state)
        {
            _dispatcher = dispatcher;
            _state = state;
        }

        public TState GetState() => _state.Value;

        public void Dispatch(object action) => _dispatcher.Dispatch(action);

        /// <summary>
        /// Emits the current state on subscribe, then again after every change.
        /// </summary>
        public IObservable<TState> ObserveState()
        {
            return Observable.Create<TState>(observer =>
            {
                void OnStateChanged(object? sender, EventArgs e) => observer.OnNext(_state.Value);

                observer.OnNext(_state.Value);
                _state.StateChanged += OnStateChanged;
                return () => _state.StateChanged -= OnStateChanged;
            });
        }

        public void Dispose()
        {
        }
    }
}
