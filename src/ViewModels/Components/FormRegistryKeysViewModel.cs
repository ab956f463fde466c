/*
 * Lists the registry status indicators as row view models and adds new ones. The list is rebuilt
 * from state on every change to the indicator list, and each entry gets a fresh row from the
 * factory, bound to that same entry object. Adding dispatches an empty entry, which the reducer
 * appends and the observer then renders as a new row.
 */
using System.Collections.ObjectModel;
using System.Runtime.Versioning;

using AgentDetectionUtility.State;

using CommunityToolkit.Mvvm.Input;

using DuoDeviceHealthLibrary.Configuration;

using Microsoft.Extensions.DependencyInjection;

namespace AgentDetectionUtility.ViewModels.Components
{
    /// <summary>
    /// The registry status indicators, one row per configured entry.
    /// </summary>
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class FormRegistryKeysViewModel : BaseViewModel
    {
        private readonly IStore<AppState> _store;
        private readonly Func<FormRegistryItemViewModel> _createRegistryItem;

        public ObservableCollection<FormRegistryItemViewModel> RegistryItems { get; } = new();

        [ActivatorUtilitiesConstructor]
        public FormRegistryKeysViewModel(IStore<AppState> store, Func<FormRegistryItemViewModel> createRegistryItem)
        {
            _store = store;
            _createRegistryItem = createRegistryItem;

            RegisterStateObserver(_store, s => new { s.Config.Windows.RegistryStatusIndicators }, RenderRegistryItems);
        }

        // needed for design time
        public FormRegistryKeysViewModel()
        {
            LogErrorIfNotDesignMode();
        }

        /// <summary>
        /// Validates every row, so each gets its messages; true only when all are valid.
        /// </summary>
        public bool Validate()
        {
            // ToList runs every row's Validate before All checks the results. With three rows and
            // the second one invalid, all three still get their messages and the result is false.
            return RegistryItems.Select(item => item.Validate()).ToList().All(valid => valid);
        }

        public void ClearValidationMessages()
        {
            foreach (var item in RegistryItems)
            {
                item.ClearValidationMessages();
            }
        }

        [RelayCommand]
        private void AddRegistryKey()
        {
            _store.Dispatch(new AddRegistryAction { Registry = new WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig() });
        }

        private void RenderRegistryItems(AppState appState)
        {
            // Old rows are dropped, so any validation messages they showed disappear on each
            // re-render.
            RegistryItems.Clear();
            foreach (var registry in appState.Config.Windows.RegistryStatusIndicators)
            {
                var registryItem = _createRegistryItem();
                registryItem.Config = registry;
                RegistryItems.Add(registryItem);
            }
        }
    }
}
