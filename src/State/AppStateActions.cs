/*
 * Defines the action messages for the app store, each a plain class whose required init-only
 * properties carry the payload for one change. A view model builds one and hands it to the store's
 * Dispatch, as ServerSupportedViewModel does with SetServerSupportedAction.
 */
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Health;

namespace AgentDetectionUtility.State
{
    /// <summary>
    /// Has no payload, so the type by itself names the request.
    /// </summary>
    public class NewConfigAction { }

    public class SetSaveFilePathAction
    {
        /// <summary>
        /// The property is required but nullable, so callers must set it explicitly, and null is an
        /// allowed value.
        /// </summary>
        public required string? SaveFilePath { get; init; }
    }

    public class LoadSavedConfigAction
    {
        /// <summary>
        /// The path and the loaded config travel together so that a single dispatch delivers both.
        /// </summary>
        public required string SaveFilePath { get; init; }
        public required WindowsSecurityAgentConfig Config { get; init; }
    }

    public class SetPrettyNameAction
    {
        public required string PrettyName { get; init; }
    }

    public class SetAppVersionLabelAction
    {
        public required string AppVersionLabel { get; init; }
    }

    public class SetSecurityCenterLabelAction
    {
        public required string SecurityCenterLabel { get; init; }
    }

    public class SetDesktopSupportedAction
    {
        public required bool DesktopSupported { get; init; }
    }
    public class SetServerSupportedAction
    {
        public required bool ServerSupported { get; init; }
    }

    public class AddServiceAction
    {
        /// <summary>
        /// The same config type is used for both adding and removing a service.
        /// </summary>
        public required SecurityAgentServiceConfig Service { get; init; }
    }

    public class RemoveServiceAction
    {
        public required SecurityAgentServiceConfig Service { get; init; }
    }

    public class AddRegistryAction
    {
        public required WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig Registry { get; init; }
    }

        public class RemoveRegistryAction
    {
        public required WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig Registry { get; init; }
    }

    public class SetBannerAction
    {
        public required BannerState Banner { get; init; }
    }

    public class SetDetectedAgentsAction
    {
        /// <summary>
        /// Carries the whole list of detected agents, which SecurityScannerResultsViewModel renders
        /// when DetectedAgents changes.
        /// </summary>
        public required List<SecurityAgent> Agents { get; init; }
    }
}
