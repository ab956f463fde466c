using AgentDetectionUtility.State;

using CommunityToolkit.Mvvm.ComponentModel;

using DuoDeviceHealthLibrary.Logging;

using System;
using System.Reactive.Linq;
using System.Runtime.Versioning;

namespace AgentDetectionUtility.ViewModels;

/// <summary>
/// Base ViewModel class that provides methods for observing state changes in a store and handling
/// any state changes.
/// </summary>
[SupportedOSPlatform("windows10.0.15063")]
public class BaseViewModel : ObservableRecipient
{
    private static readonly ILog _logger = LogManager.GetLogger<BaseViewModel>();

    /// <summary>
    /// Observes the state changes in the provided store and handles changes to the state. Uses a
    /// keySelector function to determine whether there has been a change in the state. If there has
    /// been a change, calls the provided action to handle the new state.
    /// </summary>
    /// <typeparam name="TState">The type of the state object.</typeparam>
    /// <param name="store">The store to observe.</param>
    /// <param name="keySelector">A function that selects a key from the state.</param>
    /// <param name="stateChangeHandler">An action to perform when the state changes.</param>
    protected void RegisterStateObserver<TKey, TState>(IStore<TState> store,
                                                       Func<TState, TKey> keySelector,
                                                       Action<TState> stateChangeHandler)
        where TState : class
    {
        // Handlers run for the first state and then only when the selected key changes, compared
        // with the default equality. The subscription is never disposed, so it lasts as long as
        // the store emits.
        store.ObserveState()
             .DistinctUntilChanged(keySelector)
             .Subscribe(stateChangeHandler);
    }

    /// <summary>
    /// Logs an error message with the type name of the current object, unless in design mode.
    /// </summary>
    protected void LogErrorIfNotDesignMode()
    {
        // Meant to be called from constructors that exist only for the designer, to log when one
        // is used at run time.
#if WINDOWS
        if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
        {
            return;
        }
#endif
        _logger.Error($"Parameterless constructor for {GetType()} should only be used in design mode");
    }
}
