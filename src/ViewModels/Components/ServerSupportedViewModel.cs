/*
 * Connects the server-supported checkbox to the store in both directions. A state observer sets
 * IsChecked from Config.Windows.ServerSupported, and each change to IsChecked is dispatched back
 * as a SetServerSupportedAction.
 */
using AgentDetectionUtility.State;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel;
using System.Runtime.Versioning;

namespace AgentDetectionUtility.ViewModels.Components
{
    [SupportedOSPlatform("windows10.0.15063")]
    public class ServerSupportedViewModel : FormCheckBoxItemViewModel
    {
        readonly IStore<AppState> _store;

        [ActivatorUtilitiesConstructor]
        public ServerSupportedViewModel (IStore<AppState> store)
        {
            _store = store;

            RegisterStateObserver(
                _store,
                s => new { s.Config.Windows.ServerSupported },
                s => { IsChecked = s.Config.Windows.ServerSupported ?? true;}
            );
            // The designer constructor does not subscribe this handler, so it never dispatches
            // through its unset store.
            PropertyChanged += ServerSupportedViewModel_PropertyChanged;
        }

        // needed for design time
        public ServerSupportedViewModel()
        {
            LogErrorIfNotDesignMode();
        }

        private void ServerSupportedViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only IsChecked changes are forwarded; every other property change is ignored.
            if (e.PropertyName == nameof(IsChecked))
            {
                _store.Dispatch(new SetServerSupportedAction { ServerSupported = IsChecked });
            }
        }
    }
}
