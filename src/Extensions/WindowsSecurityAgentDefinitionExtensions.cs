/*
 * Converts a WindowsSecurityAgentDefinition into the WindowsSecurityAgentConfig shape, copying
 * labels and support flags and rebuilding the service, registry indicator and version retriever
 * lists as config objects. ToConfig builds the outer object and delegates the nested version
 * retriever to ConvertToVersionsRetrieverConfig.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Utilities;

namespace AgentDetectionUtility.Extensions
{
    [SupportedOSPlatform("windows10.0.15063")]
    public static class WindowsSecurityAgentDefinitionExtensions
    {
        /// <summary>
        /// Extension method; the definition must not be null, because its properties are read
        /// directly.
        /// </summary>
        public static WindowsSecurityAgentConfig ToConfig(this WindowsSecurityAgentDefinition definition)
        {
            // A null RequiredServices becomes an empty list, so consumers never see a null
            // Services list. Only the service name is carried over.
            var servicesConfig = definition.RequiredServices?.Select(s => new SecurityAgentServiceConfig
            {
                Name = s.Name
            }).ToList() ?? new List<SecurityAgentServiceConfig>();

            // Each indicator's Root and Key are combined into a single Key by
            // RegistryUtilities.MergeHiveWithKey, while SubKey and ExpectedValue are copied
            // unchanged. A null source gives an empty list.
            var registryStatusIndicatorsConfig = definition.RegistryStatusIndicators?.Select(r =>
                new WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig
                {
                    Key = RegistryUtilities.MergeHiveWithKey(r.Root, r.Key),
                    Subkey = r.SubKey,
                    ExpectedValue = r.ExpectedValue
                }).ToList() ?? new List<WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig>();

            // IsExactNameMatch on the definition maps to IsExactProductNameMatch in the config.
            return new WindowsSecurityAgentConfig
            {
                ApiLabel = definition.ApiLabel,
                PrettyName = definition.PrettyName,
                Windows = new WindowsSecurityAgentConfig.OsConfig
                {
                    SecurityCenterLabel = definition.SecurityCenterLabel,
                    AppVersionLabel = definition.AppVersionLabel,
                    DesktopSupported = definition.DesktopSupported,
                    ServerSupported = definition.ServerSupported,
                    IsExactProductNameMatch = definition.IsExactNameMatch,
                    Services = servicesConfig,
                    RegistryStatusIndicators = registryStatusIndicatorsConfig,
                    VersionsRetriever = ConvertToVersionsRetrieverConfig(definition.VersionsRetriever),
                }
            };
        }

        private static WindowsSecurityAgentConfig.WindowsVersionsRetrieverConfig ConvertToVersionsRetrieverConfig(
            WindowsSecurityAgentVersionsRetrieverDefinition definition)
        {
            // A missing retriever definition gives a null VersionsRetriever in the config, not an
            // empty one.
            if (definition == null) return null;

            // There is no empty-list fallback here, so a null RegistryLocations stays null in the
            // result. LocationName becomes VersionName.
            var registryLocationsConfig = definition.RegistryLocations?.Select(d => new WindowsSecurityAgentConfig.WindowsVersionsRetrieverRegistryConfig
            {
                VersionName = d.LocationName,
                Key = RegistryUtilities.MergeHiveWithKey(d.Root, d.Key),
                Subkey = d.SubKey,
            }).ToList();
            
            return new WindowsSecurityAgentConfig.WindowsVersionsRetrieverConfig
            {
                Type = definition.Type,
                RegistryLocations = registryLocationsConfig
            };
        }
    }
}
