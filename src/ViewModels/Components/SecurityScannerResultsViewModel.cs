/*
 * Keeps an observable list of detected security agents matched to the store. An observer
 * registered on DetectedAgents rebuilds the list and replaces each agent's name with the
 * configured PrettyName. The parameterless constructor exists only for the designer: it leaves the
 * store unset and registers no observer.
 */
using AgentDetectionUtility.State;
using CommunityToolkit.Mvvm.ComponentModel;
using DuoDeviceHealthLibrary.Health;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.ObjectModel;
using System.Runtime.Versioning;

namespace AgentDetectionUtility.ViewModels.Components
{
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class SecurityScannerResultsViewModel : BaseViewModel
    {
        readonly IStore<AppState> _store;

        [ObservableProperty]
        private ObservableCollection<SecurityAgent> _agentItems;

        [ActivatorUtilitiesConstructor]
        public SecurityScannerResultsViewModel(IStore<AppState> store)
        {
            _store = store;

            AgentItems = new ObservableCollection<SecurityAgent>();

            // The projection limits the observer to the DetectedAgents part of the state, and
            // RenderAgents does the rebuild.
            RegisterStateObserver(_store, s => new { s.DetectedAgents }, RenderAgents);
        }

        // Required by the Design View, only called in design mode
        public SecurityScannerResultsViewModel()
        {
            LogErrorIfNotDesignMode();
            AgentItems = new ObservableCollection<SecurityAgent>();
        }

        void RenderAgents(AppState appState)
        {
            // The list is cleared and refilled, so bound views get a reset followed by one add per
            // agent.
            AgentItems.Clear();
            // The name comes from the store's current state, not from the appState argument, and
            // one name is used for every agent.
            var agentPrettyName = _store.GetState().Config.PrettyName;
            foreach (var agent in appState.DetectedAgents)
            {
                // Every field except the name is copied from the detected agent.
                var displayedAgent = new SecurityAgent(
                    agentPrettyName,
                    agent.Version,
                    agent.IsActive,
                    agent.InstanceGuid,
                    agent.Definitions,
                    agent.ToStringOverride
                );
                AgentItems.Add(displayedAgent);
            }
        }
    }
}
