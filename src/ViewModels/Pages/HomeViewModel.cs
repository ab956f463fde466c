/*
 * Drives the home page: it owns the load panel, the definition form and the results panel, mirrors
 * the save path from state, and runs the Detect and Save commands. Both commands validate the form
 * first and stop with an error banner if any field is marked. Detect scans this machine with the
 * current config and stores the agents found. Save writes the config and those agents to a file,
 * asking for a path only when none is known.
 */
using System.Runtime.Versioning;

using AgentDetectionUtility.Services;
using AgentDetectionUtility.State;
using AgentDetectionUtility.ViewModels.Components;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Health;
using DuoDeviceHealthLibrary.Utilities.Services;

namespace AgentDetectionUtility.ViewModels.Pages
{
    /// <summary>
    /// The definition form, detection on this machine and saving.
    /// </summary>
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class HomeViewModel : BaseViewModel
    {
        private readonly IStore<AppState> _store;
        private readonly IBannerService _bannerService;
        private readonly IAgentConfigFileService<WindowsSecurityAgentConfig> _agentConfigFileService;
        private readonly ISerializeService _serializeService;
        private readonly WindowsSecurityAgentConfigService _securityAgentConfigService;
        private readonly ISecurityAgentScanner<WindowsSecurityAgentDefinition> _securityAgentScanner;

        public AgentLoadPanelViewModel AgentLoadPanel { get; }
        public AgentFormViewModel AgentForm { get; }
        public SecurityScannerResultsViewModel SecurityScannerResults { get; }

        [ObservableProperty]
        private string? _saveFilePath;

        public HomeViewModel(IStore<AppState> store,
                             IBannerService bannerService,
                             IAgentConfigFileService<WindowsSecurityAgentConfig> agentConfigFileService,
                             ISerializeService serializeService,
                             WindowsSecurityAgentConfigService securityAgentConfigService,
                             ISecurityAgentScanner<WindowsSecurityAgentDefinition> securityAgentScanner,
                             AgentLoadPanelViewModel agentLoadPanel,
                             AgentFormViewModel agentForm,
                             SecurityScannerResultsViewModel securityScannerResults)
        {
            _store = store;
            _bannerService = bannerService;
            _agentConfigFileService = agentConfigFileService;
            _serializeService = serializeService;
            _securityAgentConfigService = securityAgentConfigService;
            _securityAgentScanner = securityAgentScanner;
            AgentLoadPanel = agentLoadPanel;
            AgentForm = agentForm;
            SecurityScannerResults = securityScannerResults;

            // Shows the current save path. It changes when a file is opened, when a definition is
            // saved for the first time, or when a new definition resets the state.
            RegisterStateObserver(_store, s => new { s.SaveFilePath }, s => SaveFilePath = s.SaveFilePath);
        }

        [RelayCommand]
        private void Detect()
        {
            if (!AgentForm.Validate())
            {
                _bannerService.ShowError("Unable to detect", "Correct the marked fields first.");
                return;
            }

            // The scanner takes definitions, so the config goes through the same JSON format the
            // verified definitions are read from.
            var config = _store.GetState().Config;
            // The config is wrapped in a one-element array, matching the list of definitions the
            // config service loads.
            var definitions = _securityAgentConfigService.LoadAgentDefinitions(_serializeService.Serialize(new[] { config }));
            var agents = _securityAgentScanner.Scan(definitions);
            _store.Dispatch(new SetDetectedAgentsAction { Agents = agents });

            // Finding no agents only produces a warning; the empty list is still stored and
            // replaces any earlier results.
            if (agents.Count == 0)
            {
                _bannerService.ShowWarning("No agent detected", $"{config.PrettyName} was not found on this machine.");
            }
        }

        [RelayCommand]
        private async Task Save()
        {
            if (!AgentForm.Validate())
            {
                _bannerService.ShowError("Unable to save", "Correct the marked fields first.");
                return;
            }

            var state = _store.GetState();
            var filePath = state.SaveFilePath;
            // With no known path, the save dialog asks for one and writes the file itself.
            if (filePath is null)
            {
                filePath = await _agentConfigFileService.SaveWithDialog(state.Config, state.DetectedAgents);
                if (filePath is null)
                {
                    // Dialog cancelled: nothing is written and the save path stays unset.
                    return;
                }
                // The path is stored only after the file was written, so later saves go straight
                // to it without a dialog.
                _store.Dispatch(new SetSaveFilePathAction { SaveFilePath = filePath });
            }
            else
            {
                // Writes to the known file without a dialog or a banner.
                await _agentConfigFileService.Save(filePath, state.Config, state.DetectedAgents);
            }
        }
    }
}
