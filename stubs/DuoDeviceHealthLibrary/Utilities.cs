// Stand-in for the outside device-health library's Utilities namespace.
using Polly;
using Polly.Retry;

namespace DuoDeviceHealthLibrary.Utilities
{
    public static class RegistryUtilities
    {
        /// <summary>
        /// Joins a hive such as HKEY_LOCAL_MACHINE and a key below it into one registry path.
        /// </summary>
        public static string MergeHiveWithKey(string hive, string key) => $"{hive}\\{key}";

        /// <summary>
        /// The inverse of MergeHiveWithKey: the part before the first backslash is the hive.
        /// </summary>
        public static (string Hive, string Key) SplitHiveFromKey(string registryPath)
        {
            var parts = registryPath.Split('\\', 2);
            return parts.Length == 2 ? (parts[0], parts[1]) : (null, registryPath);
        }
    }

    public static class ResilienceUtilities
    {
        /// <summary>
        /// The retry policy for fetching agent definitions: three retries with a growing delay.
        /// </summary>
        public static ResiliencePipeline GetSecurityAgentDefinitionsRetryPolicy()
        {
            return new ResiliencePipelineBuilder()
                .AddRetry(new RetryStrategyOptions { MaxRetryAttempts = 3, BackoffType = DelayBackoffType.Exponential })
                .Build();
        }
    }
}
