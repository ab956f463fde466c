/*
 * Shows the configured services as chips and adds new ones from typed text, offering the machine's
 * services as suggestions. Chips are rebuilt from state whenever the services list changes. Each
 * chip holds the state's own entry, so removal by reference works.
 */
using System.Collections.ObjectModel;
using System.Runtime.Versioning;

using AgentDetectionUtility.State;

using CommunityToolkit.Mvvm.Input;

using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Extensions;

using Microsoft.Extensions.DependencyInjection;

namespace AgentDetectionUtility.ViewModels.Components
{
    /// <summary>
    /// The required services as chips, one per configured service, with the installed services as
    /// suggestions.
    /// </summary>
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class FormServicesViewModel : ValidatedBaseViewModel
    {
        private readonly IStore<AppState> _store;
        private readonly Func<FormServiceItemViewModel> _createServiceItem;

        public ObservableCollection<FormServiceItemViewModel> ServiceItems { get; } = new();

        public Func<IEnumerable<object>>? GetSuggestions { get; }

        [ActivatorUtilitiesConstructor]
        public FormServicesViewModel(IStore<AppState> store,
                                     IServiceController serviceController,
                                     Func<FormServiceItemViewModel> createServiceItem)
        {
            _store = store;
            _createServiceItem = createServiceItem;
            // Stored as a delegate, so the service list is read each time suggestions are
            // requested, not once here.
            GetSuggestions = serviceController.GetServices;

            RegisterStateObserver(_store, s => new { s.Config.Windows.Services }, RenderServices);
        }

        // needed for design time
        public FormServicesViewModel()
        {
            LogErrorIfNotDesignMode();
        }

        [RelayCommand]
        private void AddService(string? serviceName)
        {
            // Empty or whitespace-only input adds nothing. Otherwise the name is trimmed, so "
            // abc " is stored as "abc".
            if (string.IsNullOrWhiteSpace(serviceName))
            {
                return;
            }

            _store.Dispatch(new AddServiceAction
            {
                Service = new SecurityAgentServiceConfig { Name = serviceName.Trim() }
            });
        }

        private void RenderServices(AppState appState)
        {
            // Every render creates fresh chip view models through the factory rather than reusing
            // earlier ones.
            ServiceItems.Clear();
            foreach (var service in appState.Config.Windows.Services)
            {
                var serviceItem = _createServiceItem();
                serviceItem.Data = service;
                ServiceItems.Add(serviceItem);
            }
        }
    }
}
