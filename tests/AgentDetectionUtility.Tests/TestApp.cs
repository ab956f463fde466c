/*
 * Builds a dependency-injection container with Fluxor and the app's services and registers every
 * BaseViewModel subclass as transient. The file dialog, navigation and HTTP client are replaced by
 * fakes that return preset values or record calls. A module initializer writes a JSON host
 * description to a temporary file and publishes its path in WINDOWS_HOST_FILE before any test
 * runs. The constructor initializes the Fluxor store before returning, so tests can dispatch
 * actions and read state straight away.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using AgentDetectionUtility.Services;
using AgentDetectionUtility.State;
using AgentDetectionUtility.State.AgentSupportTool.State;
using AgentDetectionUtility.UI;
using AgentDetectionUtility.ViewModels;
using AgentDetectionUtility.ViewModels.Components;
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Extensions;
using DuoDeviceHealthLibrary.Health;
using DuoDeviceHealthLibrary.Health.Agents;
using DuoDeviceHealthLibrary.Utilities;
using DuoDeviceHealthLibrary.Utilities.Services;
using DuoDeviceHealthLibrary.Web;
using Fluxor;
using Microsoft.Extensions.DependencyInjection;

namespace AgentDetectionUtility.Tests;

/// <summary>
/// The app's container as ServiceCollectionExtensions builds it, over a host file the tests write,
/// with a dialog, navigation and feed of the tests' own.
/// </summary>
public class TestApp
{
    /// <summary>
    /// Runs once when the test assembly loads, before any TestApp exists, so the variable is
    /// already set when services are created.
    /// </summary>
    [ModuleInitializer]
    internal static void WriteHostFile()
    {
        // A GUID in the name keeps parallel runs from sharing or overwriting one file; nothing
        // here deletes it afterwards.
        var path = Path.Combine(Path.GetTempPath(), $"windows-host-{Guid.NewGuid()}.json");
        File.WriteAllText(path, """
            {
              "isWindowsServer": false,
              "securityCenterProducts": [ { "label": "Contoso Antivirus", "enabled": true, "upToDate": false } ],
              "services": [
                { "serviceName": "FabrikamSvc", "displayName": "Fabrikam Agent Service", "running": true },
                { "serviceName": "ContosoSvc", "displayName": "Contoso Protection", "running": false }
              ],
              "registry": [ { "key": "HKEY_LOCAL_MACHINE\\SOFTWARE\\Fabrikam", "subkey": "State", "value": "1" } ],
              "installedPrograms": [ { "name": "Fabrikam Agent", "version": "2.1.0" } ]
            }
            """);
        // Process-wide, so every TestApp in the run sees the same host file.
        Environment.SetEnvironmentVariable("WINDOWS_HOST_FILE", path);
    }

    /// <summary>
    /// Created per TestApp and registered below as instances, so a test can script and inspect the
    /// very objects the services receive.
    /// </summary>
    public FakeDialog Dialog { get; } = new();
    public FakeNavigation Navigation { get; } = new();
    public FakeHttpClient Http { get; } = new();
    public IServiceProvider Services { get; }
    /// <summary>
    /// Resolved on each access; being a singleton, it is the same store every time.
    /// </summary>
    public IStore<AppState> Store => Get<IStore<AppState>>();

    public TestApp()
    {
        var services = new ServiceCollection();
        // Finds the Fluxor features, reducers and effects in the app assembly.
        services.AddFluxor(o => o.ScanAssemblies(typeof(AppState).Assembly));
        // The Windows versions retrievers are looked up from a dictionary keyed by nameof of each
        // retriever type.
        services.AddSingleton<IStore<AppState>>(sp => new Store<AppState>(sp.GetRequiredService<IDispatcher>(),
                                                                          sp.GetRequiredService<IState<AppState>>()))
                .AddSingleton<IBannerService, BannerService>()
                .AddSingleton<IUpdateAvailableService, UpdateAvailableService>()
                .AddSingleton<IAgentConfigFileService<WindowsSecurityAgentConfig>, WindowsAgentConfigFileService>()
                .AddSingleton<IFileService, FileService>()
                .AddSingleton<ISerializeService, SerializeService>()
                .AddSingleton<ISecurityCenterService, SecurityCenterService>()
                .AddSingleton<ISystemService, SystemService>()
                .AddSingleton<IServiceController, ServiceControllerAdapter>()
                .AddSingleton<IRegistryService, RegistryService>()
                .AddSingleton<WindowsSecurityAgentConfigService>()
                .AddSingleton<IDictionary<string, IWindowsVersionsRetriever>>(sp => new Dictionary<string, IWindowsVersionsRetriever>
                {
                    { nameof(RegistryVersionsRetriever), new RegistryVersionsRetriever(sp.GetRequiredService<IRegistryService>()) },
                    { nameof(WindowsDefenderVersionsRetriever), new WindowsDefenderVersionsRetriever() },
                })
                .AddSingleton<ISecurityAgentScanner<WindowsSecurityAgentDefinition>, WindowsDesktopSecurityAgentScanner>()
                .AddSingleton<ISecurityAgentDefinitionManager<WindowsSecurityAgentDefinition>>(sp =>
                {
                    // GetExecutingAssembly here is the assembly holding this code, the test
                    // assembly. The stream is read fully before the factory returns, so disposing
                    // it at the end of the factory is fine.
                    using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AgentDetectionUtility.Resources.security.agents.json")!;
                    var configService = sp.GetRequiredService<WindowsSecurityAgentConfigService>();
                    // Definition downloads also go through the fake Http, so they see the same
                    // scripted Response as the update check.
                    return new WindowsSecurityAgentDefinitionManager(Http, ResilienceUtilities.GetSecurityAgentDefinitionsRetryPolicy(), new HashingService(),
                                                                     configService, configService.LoadAgentDefinitions(new StreamReader(stream).ReadToEnd()));
                })
                .AddSingleton<IFileDialogWrapper>(Dialog)
                .AddSingleton<INavigationService>(Navigation)
                .AddSingleton<IBaseHTTPClient>(Http)
                .AddSingleton<Func<FormServiceItemViewModel>>(sp => () => sp.GetRequiredService<FormServiceItemViewModel>())
                .AddSingleton<Func<FormRegistryItemViewModel>>(sp => () => sp.GetRequiredService<FormRegistryItemViewModel>());
        // Transient registration means each resolution, including each call of the Func factories
        // above, returns a new instance.
        foreach (var viewModelType in typeof(BaseViewModel).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(BaseViewModel))))
        {
            services.AddTransient(viewModelType);
        }

        Services = services.BuildServiceProvider();
        // Fluxor must be initialized before dispatched actions reach reducers. Wait keeps the
        // constructor synchronous, so the initial state is in place when the test body begins.
        Services.GetRequiredService<Fluxor.IStore>().InitializeAsync().Wait();
    }

    /// <summary>
    /// Throws if T is not registered, so a wiring gap fails the test at once.
    /// </summary>
    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>
    /// Read through the store on every access, so it reflects the latest dispatch.
    /// </summary>
    public AppState State => Store.GetState();

    /// <summary>
    /// Ignores filters and directories and returns whatever path the test preset. SaveDialogsShown
    /// lets tests check whether a save prompt appeared.
    /// </summary>
    public class FakeDialog : IFileDialogWrapper
    {
        public string? OpenPath { get; set; }
        public string? SavePath { get; set; }
        public int SaveDialogsShown { get; private set; }

        public string? ShowOpenFileDialog(string? fileFilter = null) => OpenPath;

        public string? ShowSaveFileDialog(string? fileFilter = null, string? initialDirectory = null, string? initialFileName = null)
        {
            SaveDialogsShown++;
            return SavePath;
        }
    }

    public class FakeNavigation : INavigationService
    {
        /// <summary>
        /// Records navigation in order, as the view model type name or "Back".
        /// </summary>
        public List<string> Calls { get; } = new();

        public void Navigate<TViewModel>() where TViewModel : BaseViewModel => Calls.Add(typeof(TViewModel).Name);

        public void GoBack() => Calls.Add("Back");
    }

    public class FakeHttpClient : IBaseHTTPClient
    {
        public string? Response { get; set; }

        /// <summary>
        /// Returns the same body for every URL. A null Response gives a faulted task carrying
        /// HttpRequestException("unreachable").
        /// </summary>
        public Task<string> GetStringAsync(string url) =>
            Response is null ? Task.FromException<string>(new HttpRequestException("unreachable")) : Task.FromResult(Response);
    }
}
