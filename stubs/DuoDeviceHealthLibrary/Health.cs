// Stand-in for the outside device-health library's Health namespace: the detected agent, the
// scanner and definition-manager contracts, and the Windows definition manager.
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Utilities.Services;
using DuoDeviceHealthLibrary.Web;
using Polly;

namespace DuoDeviceHealthLibrary.Health
{
    public class SecurityAgent(string prettyName, string version, bool isActive, string instanceGuid,
                               bool? definitions, string toStringOverride)
    {
        public string PrettyName { get; } = prettyName;
        public string Version { get; } = version;
        public bool IsActive { get; } = isActive;
        public string InstanceGuid { get; } = instanceGuid;
        /// <summary>
        /// Whether the agent's definitions are up to date, where Security Center reports it.
        /// </summary>
        public bool? Definitions { get; } = definitions;
        public string ToStringOverride { get; } = toStringOverride;

        public override string ToString() => ToStringOverride ?? $"{PrettyName} {Version}";
    }

    public interface ISecurityAgentScanner<TDefinition>
    {
        /// <summary>
        /// Checks this machine against each definition and returns the agents found.
        /// </summary>
        List<SecurityAgent> Scan(IEnumerable<TDefinition> definitions);
    }

    public interface ISecurityAgentDefinitionManager<TDefinition>
    {
        /// <summary>
        /// The verified agent definitions.
        /// </summary>
        IEnumerable<TDefinition> GetAgentDefinitions();
    }

    /// <summary>
    /// Fetching newer definitions from the maker's server is not part of this stand-in: it serves
    /// the embedded definitions it is handed.
    /// </summary>
    public class WindowsSecurityAgentDefinitionManager(IBaseHTTPClient httpClient,
                                                       ResiliencePipeline retryPolicy,
                                                       IHashingService hashingService,
                                                       WindowsSecurityAgentConfigService configService,
                                                       IEnumerable<WindowsSecurityAgentDefinition> embeddedDefinitions)
        : ISecurityAgentDefinitionManager<WindowsSecurityAgentDefinition>
    {
        public IEnumerable<WindowsSecurityAgentDefinition> GetAgentDefinitions() => embeddedDefinitions;
    }
}
