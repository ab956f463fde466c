// Stand-in for the outside device-health library's Utilities.Services namespace. The services that
// read the Windows machine (Security Center, registry, edition) read the Windows host stand-in,
// windows-host.json, instead. Registered services that nothing calls are empty.
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using DuoDeviceHealthLibrary.Extensions;

namespace DuoDeviceHealthLibrary.Utilities.Services
{
    /// <summary>
    /// Stand-in for the Windows machine: its edition, Security Center products, services, registry
    /// values and installed programs, read from windows-host.json next to this library or from the
    /// file that the WINDOWS_HOST_FILE environment variable names.
    /// </summary>
    internal class WindowsHost
    {
        private static readonly JsonSerializerOptions _options = new() { PropertyNameCaseInsensitive = true };

        public bool IsWindowsServer { get; set; }
        public List<SecurityCenterProduct> SecurityCenterProducts { get; set; } = new();
        public List<ServiceControllerAdapter> Services { get; set; } = new();
        public List<RegistryValue> Registry { get; set; } = new();
        public List<InstalledProgram> InstalledPrograms { get; set; } = new();

        public static WindowsHost Load()
        {
            var path = Environment.GetEnvironmentVariable("WINDOWS_HOST_FILE")
                       ?? Path.Combine(AppContext.BaseDirectory, "windows-host.json");
            return JsonSerializer.Deserialize<WindowsHost>(File.ReadAllText(path), _options);
        }

        public record RegistryValue(string Key, string Subkey, string Value);

        public record InstalledProgram(string Name, string Version);
    }

    public record SecurityCenterProduct(string Label, bool Enabled, bool UpToDate);

    public interface ISystemService
    {
        bool IsWindowsServer();
    }

    public class SystemService : ISystemService
    {
        public bool IsWindowsServer() => WindowsHost.Load().IsWindowsServer;
    }

    public interface ISecurityCenterService
    {
        IEnumerable<string> GetSecurityCenterLabels();
        IEnumerable<SecurityCenterProduct> GetSecurityCenterProducts();
    }

    public class SecurityCenterService : ISecurityCenterService
    {
        public IEnumerable<string> GetSecurityCenterLabels() => GetSecurityCenterProducts().Select(p => p.Label);

        public IEnumerable<SecurityCenterProduct> GetSecurityCenterProducts() => WindowsHost.Load().SecurityCenterProducts;
    }

    public interface IRegistryService
    {
        /// <summary>
        /// The value named subkey under the registry path key (hive included), or null.
        /// </summary>
        string GetValue(string key, string subkey);
    }

    public class RegistryService : IRegistryService
    {
        public string GetValue(string key, string subkey)
        {
            return WindowsHost.Load().Registry
                              .FirstOrDefault(r => string.Equals(r.Key, key, StringComparison.OrdinalIgnoreCase)
                                                   && string.Equals(r.Subkey, subkey, StringComparison.OrdinalIgnoreCase))?.Value;
        }
    }

    public interface IFileService
    {
        Task<string> ReadAllTextAsync(string path);
        Task WriteAllTextAsync(string path, string contents);
    }

    public class FileService : IFileService
    {
        public Task<string> ReadAllTextAsync(string path) => File.ReadAllTextAsync(path);

        public Task WriteAllTextAsync(string path, string contents) => File.WriteAllTextAsync(path, contents);
    }

    public interface ISerializeService
    {
        string Serialize<T>(T value);
        T Deserialize<T>(string json);
    }

    public class SerializeService : ISerializeService
    {
        private static readonly JsonSerializerOptions _options = new() { WriteIndented = true, PropertyNameCaseInsensitive = true };

        public string Serialize<T>(T value) => JsonSerializer.Serialize(value, _options);

        public T Deserialize<T>(string json) => JsonSerializer.Deserialize<T>(json, _options);
    }

    public interface IResourcesService
    {
        X509Certificate2Collection LoadPinnedCaCertificatesFromResources();
    }

    /// <summary>
    /// The maker's pinned CA certificates are not part of this stand-in, so none are loaded.
    /// </summary>
    public class ResourcesService : IResourcesService
    {
        public X509Certificate2Collection LoadPinnedCaCertificatesFromResources() => new();
    }

    public interface IHashingService { }
    public class HashingService : IHashingService { }
    public interface IProcessInfoService { }
    public class ProcessInfoService : IProcessInfoService { }
    public interface IUserService { }
    public class UserService : IUserService { }
    public interface IWindowsIdentityFactory { }
    public class WindowsIdentityFactory : IWindowsIdentityFactory { }
    public interface ILocalDataService { }
    public class LocalDataService : ILocalDataService { }
    public interface IFileSignatureVerifier { }
    public class FileSignatureVerifier : IFileSignatureVerifier { }
    public interface IFileSignatureCatalogLocator { }
    public class FileSignatureCatalogLocator : IFileSignatureCatalogLocator { }
    public interface IConnectionService { }
    public class ConnectionService : IConnectionService { }
    public interface IQualysManifestVersionsService { }
    public class QualysManifestVersionsService : IQualysManifestVersionsService { }
    public interface ISqliteDbService { }
    public class SqliteDbService : ISqliteDbService { }
    public interface IUserConsentVerifierWrapper { }
    public class UserConsentVerifierWrapper : IUserConsentVerifierWrapper { }
    public interface IProcessFactory { }
    public class ProcessFactory : IProcessFactory { }
    public interface IProcessService { }
    public class ProcessService : IProcessService { }
    public interface IMarshalWrapper { }
    public class MarshalWrapper : IMarshalWrapper { }
    public interface IWin32Wrapper { }
    public class Win32Wrapper : IWin32Wrapper { }
    public interface IWmiService { }
    public class WmiService : IWmiService { }
}

namespace DuoDeviceHealthLibrary.Utilities.Services.Certificates
{
    public interface IServerCertificateService { }

    /// <summary>
    /// Holds the pinned CA certificates that server connections are checked against.
    /// </summary>
    public class ServerCertificateService(X509Certificate2Collection certificates) : IServerCertificateService
    {
        public X509Certificate2Collection Certificates { get; } = certificates;
    }

    public interface IAuthenticodeCertificateService { }
    public class AuthenticodeCertificateService : IAuthenticodeCertificateService { }
    public interface ISignedCmsService { }
    public class SignedCmsService : ISignedCmsService { }
}
