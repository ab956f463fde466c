/*
 * Binds the Windows section's AppVersionLabel to a text field both ways. The observer copies the
 * state value into Text, and every Text change dispatches SetAppVersionLabelAction, which the
 * reducer applies through WithWindows as a new Windows section.
 */
using System.ComponentModel;
using System.Runtime.Versioning;

using AgentDetectionUtility.State;

using Microsoft.Extensions.DependencyInjection;

namespace AgentDetectionUtility.ViewModels.Components
{
    [SupportedOSPlatform("windows10.0.15063")]
    public class AppVersionLabelViewModel : FormTextItemViewModel
    {
        private readonly IStore<AppState> _store;

        [ActivatorUtilitiesConstructor]
        public AppVersionLabelViewModel(IStore<AppState> store)
        {
            _store = store;

            RegisterStateObserver(
                _store,
                s => new { s.Config.Windows.AppVersionLabel },
                (s) => Text = s.Config.Windows.AppVersionLabel);

            PropertyChanged += AppVersionLabelViewModel_PropertyChanged;
        }

        // needed for design time
        public AppVersionLabelViewModel()
        {
            // The parameterless constructor registers no observer or handler and leaves _store
            // null, so this instance never reads or dispatches.
            LogErrorIfNotDesignMode();
        }

        private void AppVersionLabelViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Text))
            {
                _store.Dispatch(new SetAppVersionLabelAction
                {
                    AppVersionLabel = Text
                });
            }
        }
    }
}
