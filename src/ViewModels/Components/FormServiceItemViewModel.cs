/*
 * One chip for a required service. Data is the state's service entry, assigned by
 * FormServicesViewModel, and removing the chip dispatches that exact instance so the reducer drops
 * it by reference.
 */
using System.Runtime.Versioning;

using AgentDetectionUtility.State;

using CommunityToolkit.Mvvm.Input;

using DuoDeviceHealthLibrary.Configuration;

namespace AgentDetectionUtility.ViewModels.Components
{
    /// <summary>
    /// One required service's chip.
    /// </summary>
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class FormServiceItemViewModel : BaseViewModel, IChipViewModel<SecurityAgentServiceConfig>
    {
        private readonly IStore<AppState> _store;

        public SecurityAgentServiceConfig Data { get; set; } = new();

        public FormServiceItemViewModel(IStore<AppState> store)
        {
            _store = store;
        }

        [RelayCommand]
        public void RemoveItem()
        {
            _store.Dispatch(new RemoveServiceAction { Service = Data });
        }
    }
}
