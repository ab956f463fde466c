/*
 * Binds the Windows section's DesktopSupported flag to a check box, showing an unset value as
 * checked.
 */
using AgentDetectionUtility.State;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel;
using System.Runtime.Versioning;

namespace AgentDetectionUtility.ViewModels.Components
{
    [SupportedOSPlatform("windows10.0.15063")]
    public class DesktopSupportedViewModel : FormCheckBoxItemViewModel
    {
        readonly IStore<AppState> _store;

        [ActivatorUtilitiesConstructor]
        public DesktopSupportedViewModel (IStore<AppState> store)
        {
            _store = store;

            RegisterStateObserver(
                _store,
                s => new { s.Config.Windows.DesktopSupported },
                s => { IsChecked = s.Config.Windows.DesktopSupported ?? true;}
            );
            // Any IsChecked change, including one made by the observer above, dispatches back to
            // the store.
            PropertyChanged += DesktopSupportedViewModel_PropertyChanged;
        }

        // needed for design time
        public DesktopSupportedViewModel()
        {
            // Design-time instance: no observer and no handler are registered, and _store stays
            // null.
            LogErrorIfNotDesignMode();
        }

        private void DesktopSupportedViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsChecked))
            {
                _store.Dispatch(new SetDesktopSupportedAction { DesktopSupported = IsChecked });
            }
        }
    }
}
