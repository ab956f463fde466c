// Stand-in for the outside device-health library's Configuration namespace: the agent configs, the
// definitions they map to, and the service that reads a JSON array of configs into definitions.
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using DuoDeviceHealthLibrary.DataAnnotations;
using DuoDeviceHealthLibrary.Utilities;

namespace DuoDeviceHealthLibrary.Configuration
{
    public record WindowsSecurityAgentConfig
    {
        public string ApiLabel { get; set; }
        [Required]
        public string PrettyName { get; set; }
        [Required, ValidateNested]
        public OsConfig Windows { get; set; }

        public record OsConfig
        {
            public string SecurityCenterLabel { get; set; }
            [Required]
            public string AppVersionLabel { get; set; }
            public bool? DesktopSupported { get; set; }
            public bool? ServerSupported { get; set; }
            public bool IsExactProductNameMatch { get; set; }
            public List<SecurityAgentServiceConfig> Services { get; set; }
            [ValidateNested]
            public List<RegistryStatusIndicatorConfig> RegistryStatusIndicators { get; set; }
            public WindowsVersionsRetrieverConfig VersionsRetriever { get; set; }
        }

        public record RegistryStatusIndicatorConfig
        {
            [Required]
            public string Key { get; set; }
            [Required]
            public string Subkey { get; set; }
            [Required]
            public string ExpectedValue { get; set; }
        }

        public record WindowsVersionsRetrieverConfig
        {
            public string Type { get; set; }
            public List<WindowsVersionsRetrieverRegistryConfig> RegistryLocations { get; set; }
        }

        public record WindowsVersionsRetrieverRegistryConfig
        {
            public string VersionName { get; set; }
            public string Key { get; set; }
            public string Subkey { get; set; }
        }
    }

    public record SecurityAgentServiceConfig
    {
        public string Name { get; set; }
    }

    public class WindowsSecurityAgentDefinition
    {
        public string ApiLabel { get; set; }
        public string PrettyName { get; set; }
        public string SecurityCenterLabel { get; set; }
        public string AppVersionLabel { get; set; }
        public bool? DesktopSupported { get; set; }
        public bool? ServerSupported { get; set; }
        public bool IsExactNameMatch { get; set; }
        public List<SecurityAgentServiceDefinition> RequiredServices { get; set; }
        public List<RegistryStatusIndicatorDefinition> RegistryStatusIndicators { get; set; }
        public WindowsSecurityAgentVersionsRetrieverDefinition VersionsRetriever { get; set; }
    }

    public class SecurityAgentServiceDefinition
    {
        public string Name { get; set; }
    }

    public class RegistryStatusIndicatorDefinition
    {
        public string Root { get; set; }
        public string Key { get; set; }
        public string SubKey { get; set; }
        public string ExpectedValue { get; set; }
    }

    public class WindowsSecurityAgentVersionsRetrieverDefinition
    {
        public string Type { get; set; }
        public List<WindowsVersionsRetrieverRegistryLocationDefinition> RegistryLocations { get; set; }
    }

    public class WindowsVersionsRetrieverRegistryLocationDefinition
    {
        public string LocationName { get; set; }
        public string Root { get; set; }
        public string Key { get; set; }
        public string SubKey { get; set; }
    }

    public class WindowsSecurityAgentConfigService
    {
        private static readonly JsonSerializerOptions _options = new() { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// Reads a JSON array of agent configs into definitions; each registry key's hive is split
        /// back off into Root.
        /// </summary>
        public IEnumerable<WindowsSecurityAgentDefinition> LoadAgentDefinitions(string json)
        {
            return JsonSerializer.Deserialize<List<WindowsSecurityAgentConfig>>(json, _options)
                                 .Select(ToDefinition)
                                 .ToList();
        }

        private static WindowsSecurityAgentDefinition ToDefinition(WindowsSecurityAgentConfig config)
        {
            var windows = config.Windows;
            return new WindowsSecurityAgentDefinition
            {
                ApiLabel = config.ApiLabel,
                PrettyName = config.PrettyName,
                SecurityCenterLabel = windows.SecurityCenterLabel,
                AppVersionLabel = windows.AppVersionLabel,
                DesktopSupported = windows.DesktopSupported,
                ServerSupported = windows.ServerSupported,
                IsExactNameMatch = windows.IsExactProductNameMatch,
                RequiredServices = windows.Services?.Select(s => new SecurityAgentServiceDefinition { Name = s.Name }).ToList(),
                RegistryStatusIndicators = windows.RegistryStatusIndicators?.Select(r =>
                {
                    var (root, key) = RegistryUtilities.SplitHiveFromKey(r.Key);
                    return new RegistryStatusIndicatorDefinition { Root = root, Key = key, SubKey = r.Subkey, ExpectedValue = r.ExpectedValue };
                }).ToList(),
                VersionsRetriever = windows.VersionsRetriever == null ? null : new WindowsSecurityAgentVersionsRetrieverDefinition
                {
                    Type = windows.VersionsRetriever.Type,
                    RegistryLocations = windows.VersionsRetriever.RegistryLocations?.Select(l =>
                    {
                        var (root, key) = RegistryUtilities.SplitHiveFromKey(l.Key);
                        return new WindowsVersionsRetrieverRegistryLocationDefinition { LocationName = l.VersionName, Root = root, Key = key, SubKey = l.Subkey };
                    }).ToList()
                }
            };
        }
    }
}
