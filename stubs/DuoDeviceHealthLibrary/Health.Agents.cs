// Stand-in for the outside device-health library's Health.Agents namespace: the desktop and server
// scanners and the version retrievers, reading the Windows host stand-in through the services.
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Extensions;
using DuoDeviceHealthLibrary.Utilities;
using DuoDeviceHealthLibrary.Utilities.Services;

namespace DuoDeviceHealthLibrary.Health.Agents
{
    public interface IWindowsVersionsRetriever
    {
        /// <summary>
        /// The agent's version, or null when it can't be found.
        /// </summary>
        string GetVersion(WindowsSecurityAgentDefinition definition);
    }

    /// <summary>
    /// Reads the version from the first of the definition's registry locations that holds one.
    /// </summary>
    public class RegistryVersionsRetriever(IRegistryService registryService) : IWindowsVersionsRetriever
    {
        public string GetVersion(WindowsSecurityAgentDefinition definition)
        {
            return definition.VersionsRetriever?.RegistryLocations?
                .Select(l => registryService.GetValue(RegistryUtilities.MergeHiveWithKey(l.Root, l.Key), l.SubKey))
                .FirstOrDefault(v => v != null);
        }
    }

    /// <summary>
    /// Plain stand-in: its source, WMI, exists only on Windows, so it finds no version.
    /// </summary>
    public class WindowsDefenderVersionsRetriever : IWindowsVersionsRetriever
    {
        public string GetVersion(WindowsSecurityAgentDefinition definition) => null;
    }

    /// <summary>
    /// Plain stand-in: its source, the agent's manifest database, exists only on Windows, so it
    /// finds no version.
    /// </summary>
    public class QualysCloudAgentVersionsRetriever : IWindowsVersionsRetriever
    {
        public string GetVersion(WindowsSecurityAgentDefinition definition) => null;
    }

    /// <summary>
    /// Finds an agent by its required services, all present; it is active when they all run and
    /// each registry indicator holds its expected value.
    /// </summary>
    public abstract class WindowsSecurityAgentScanner(IServiceController serviceController,
                                                      IRegistryService registryService,
                                                      IDictionary<string, IWindowsVersionsRetriever> versionsRetrievers)
        : ISecurityAgentScanner<WindowsSecurityAgentDefinition>
    {
        public List<SecurityAgent> Scan(IEnumerable<WindowsSecurityAgentDefinition> definitions)
        {
            return definitions.Where(IsEditionSupported).Select(Detect).Where(a => a != null).ToList();
        }

        protected abstract bool IsEditionSupported(WindowsSecurityAgentDefinition definition);

        protected virtual SecurityAgent Detect(WindowsSecurityAgentDefinition definition)
        {
            var installedServices = serviceController.GetServices();
            var requiredServices = (definition.RequiredServices ?? new())
                .Select(r => installedServices.FirstOrDefault(s => string.Equals(s.ServiceName, r.Name, StringComparison.OrdinalIgnoreCase)))
                .ToList();
            if (requiredServices.Count == 0 || requiredServices.Contains(null))
            {
                return null;
            }

            var isActive = requiredServices.All(s => s.IsRunning)
                           && (definition.RegistryStatusIndicators ?? new()).All(r =>
                               registryService.GetValue(RegistryUtilities.MergeHiveWithKey(r.Root, r.Key), r.SubKey) == r.ExpectedValue);
            return new SecurityAgent(definition.PrettyName, GetVersion(definition), isActive, null, null, null);
        }

        /// <summary>
        /// From the retriever that the definition names, else from the installed program named
        /// AppVersionLabel.
        /// </summary>
        protected string GetVersion(WindowsSecurityAgentDefinition definition)
        {
            var retrieverType = definition.VersionsRetriever?.Type;
            var version = retrieverType != null && versionsRetrievers.TryGetValue(retrieverType, out var retriever)
                ? retriever.GetVersion(definition)
                : null;
            return version ?? WindowsHost.Load().InstalledPrograms
                                         .FirstOrDefault(p => string.Equals(p.Name, definition.AppVersionLabel, StringComparison.OrdinalIgnoreCase))?.Version;
        }
    }

    /// <summary>
    /// On desktop, a Security Center product matching the definition's label detects the agent and
    /// skips the service and registry checks.
    /// </summary>
    public class WindowsDesktopSecurityAgentScanner(ISecurityCenterService securityCenterService,
                                                    IServiceController serviceController,
                                                    IRegistryService registryService,
                                                    IDictionary<string, IWindowsVersionsRetriever> versionsRetrievers)
        : WindowsSecurityAgentScanner(serviceController, registryService, versionsRetrievers)
    {
        protected override bool IsEditionSupported(WindowsSecurityAgentDefinition definition) => definition.DesktopSupported != false;

        protected override SecurityAgent Detect(WindowsSecurityAgentDefinition definition)
        {
            var label = definition.SecurityCenterLabel;
            var product = string.IsNullOrEmpty(label)
                ? null
                : securityCenterService.GetSecurityCenterProducts().FirstOrDefault(p => definition.IsExactNameMatch
                    ? p.Label == label
                    : p.Label.Contains(label, StringComparison.OrdinalIgnoreCase));
            return product == null
                ? base.Detect(definition)
                : new SecurityAgent(definition.PrettyName, GetVersion(definition), product.Enabled, null, product.UpToDate, null);
        }
    }

    /// <summary>
    /// Windows Server has no Security Center: agents are found by their services alone.
    /// </summary>
    public class WindowsServerSecurityAgentScanner(IServiceController serviceController,
                                                   IRegistryService registryService,
                                                   IDictionary<string, IWindowsVersionsRetriever> versionsRetrievers)
        : WindowsSecurityAgentScanner(serviceController, registryService, versionsRetrievers)
    {
        protected override bool IsEditionSupported(WindowsSecurityAgentDefinition definition) => definition.ServerSupported != false;
    }
}
