using System.Runtime.Versioning;

using AgentDetectionUtility.Extensions;
using AgentDetectionUtility.State;
using AgentDetectionUtility.UI;

using CommunityToolkit.Mvvm.Input;

using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Health;

namespace AgentDetectionUtility.ViewModels.Pages
{
    /// <summary>
    /// The verified definitions that ship with the tool, any of which can start a definition.
    /// </summary>
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class LoadVerifiedAgentViewModel : BaseViewModel
    {
        private readonly IStore<AppState> _store;
        private readonly INavigationService _navigationService;

        public IReadOnlyList<WindowsSecurityAgentDefinition> Definitions { get; }

        public LoadVerifiedAgentViewModel(IStore<AppState> store,
                                          ISecurityAgentDefinitionManager<WindowsSecurityAgentDefinition> definitionManager,
                                          INavigationService navigationService)
        {
            _store = store;
            _navigationService = navigationService;
            Definitions = definitionManager.GetAgentDefinitions().OrderBy(d => d.PrettyName).ToList();
        }

        [RelayCommand]
        private void LoadDefinition(WindowsSecurityAgentDefinition definition)
        {
            // A verified definition has no file of its own yet, so it is loaded with no save path.
            _store.Dispatch(new LoadSavedConfigAction { SaveFilePath = null!, Config = definition.ToConfig() });
            _navigationService.GoBack();
        }

        [RelayCommand]
        private void Back()
        {
            _navigationService.GoBack();
        }
    }
}
