/*
 * Commands for the load panel: starting a fresh definition, opening a saved file and moving to the
 * verified agents page. New and Open change the definition only through store actions, so the form
 * view models pick up the new config through their observers.
 */
using System.Runtime.Versioning;

using AgentDetectionUtility.Services;
using AgentDetectionUtility.State;
using AgentDetectionUtility.UI;
using AgentDetectionUtility.ViewModels.Pages;

using CommunityToolkit.Mvvm.Input;

using DuoDeviceHealthLibrary.Configuration;

namespace AgentDetectionUtility.ViewModels.Components
{
    /// <summary>
    /// Starts a definition: a new one, a saved file, or a verified definition.
    /// </summary>
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class AgentLoadPanelViewModel : BaseViewModel
    {
        private readonly IStore<AppState> _store;
        private readonly IAgentConfigFileService<WindowsSecurityAgentConfig> _agentConfigFileService;
        private readonly IBannerService _bannerService;
        private readonly INavigationService _navigationService;

        public AgentLoadPanelViewModel(IStore<AppState> store,
                                       IAgentConfigFileService<WindowsSecurityAgentConfig> agentConfigFileService,
                                       IBannerService bannerService,
                                       INavigationService navigationService)
        {
            _store = store;
            _agentConfigFileService = agentConfigFileService;
            _bannerService = bannerService;
            _navigationService = navigationService;
        }

        [RelayCommand]
        private void New()
        {
            // Resets the definition while keeping any banner on screen.
            _store.Dispatch(new NewConfigAction());
        }

        [RelayCommand]
        private async Task Open()
        {
            var result = await _agentConfigFileService.OpenWithDialog();
            // Errors are checked first. A result with neither error nor config is a cancelled
            // dialog and is ignored.
            if (result.ErrorMessage is not null)
            {
                _bannerService.ShowError("Unable to open the definition", result.ErrorMessage);
            }
            else if (result.Config is not null && result.FilePath is not null)
            {
                // Also records the file path, so the next Save writes back to this file without
                // asking, and clears previously detected agents.
                _store.Dispatch(new LoadSavedConfigAction { SaveFilePath = result.FilePath, Config = result.Config });
            }
        }

        [RelayCommand]
        private void ShowVerifiedAgents()
        {
            _navigationService.Navigate<LoadVerifiedAgentViewModel>();
        }
    }
}
