/*
 * Binds the definition's pretty name to a text field in both directions. A store observer copies
 * Config.PrettyName into Text, and any Text change dispatches SetPrettyNameAction, including the
 * change the observer itself makes.
 */
using System.ComponentModel;
using System.Runtime.Versioning;

using AgentDetectionUtility.State;

using Microsoft.Extensions.DependencyInjection;

namespace AgentDetectionUtility.ViewModels.Components
{
    [SupportedOSPlatform("windows10.0.15063")]
    public class AgentNameViewModel : FormTextItemViewModel
    {
        private readonly IStore<AppState> _store;

        [ActivatorUtilitiesConstructor]
        public AgentNameViewModel(IStore<AppState> store)
        {
            _store = store;

            RegisterStateObserver(
                _store,
                s => new { s.Config.PrettyName },
                (s) => Text = s.Config.PrettyName);

            PropertyChanged += AgentNameViewModel_PropertyChanged;
        }

        // needed for design time
        public AgentNameViewModel()
        {
            // The parameterless constructor registers no observer or handler and leaves _store
            // null, so this instance never reads or dispatches.
            LogErrorIfNotDesignMode();
        }

        private void AgentNameViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Text))
            {
                _store.Dispatch(new SetPrettyNameAction
                {
                    PrettyName = Text
                });
            }
        }
    }
}
