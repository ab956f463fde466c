/*
 * Fluxor feature state holding the agent configuration being edited, the detected agents, a save
 * file path and banner state.
 */
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Health;

using Fluxor;

namespace AgentDetectionUtility.State
{
    [FeatureState]
    public record AppState
    {
        public WindowsSecurityAgentConfig Config { get; set; }
        public List<SecurityAgent> DetectedAgents { get; set; }
        public string? SaveFilePath { get; set; }
        public BannerState? Banner { get; set; }

        public AppState()
        {
            DetectedAgents = new List<SecurityAgent>();
            // Starts with a fresh GUID as ApiLabel, exact product-name matching and empty service
            // and registry lists, so observers can read Config.Windows straight after
            // construction.
            Config = new WindowsSecurityAgentConfig
            {
                ApiLabel = Guid.NewGuid().ToString(),
                Windows = new WindowsSecurityAgentConfig.OsConfig
                {
                    IsExactProductNameMatch = true,
                    Services = new List<SecurityAgentServiceConfig>(),
                    RegistryStatusIndicators = new List<WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig>()
                }
            };
            Banner = new BannerState();
        }
    }
}
