/*
 * Registers the application's services, agent scanner, agent definition manager, Fluxor store,
 * view models and pages with the dependency injection container through chainable extension
 * methods. Services are singletons, so each interface resolves to one shared instance, while view
 * models and pages are transient. AddAgentScanner and AddAgentDefinitionManager build a temporary
 * provider while registering, so AddServices must run before them. The scanner implementation is
 * chosen from the operating system at that point. The embedded agent definitions JSON is parsed
 * once and handed to the manager's factory.
 */
using AgentDetectionUtility.Services;
using AgentDetectionUtility.State;
using AgentDetectionUtility.State.AgentSupportTool.State;
using AgentDetectionUtility.UI;
using AgentDetectionUtility.ViewModels;
using AgentDetectionUtility.ViewModels.Components;
using AgentDetectionUtility.ViewModels.Pages;
using AgentDetectionUtility.Views.Pages;
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Extensions;
using DuoDeviceHealthLibrary.Health;
using DuoDeviceHealthLibrary.Health.Agents;
using DuoDeviceHealthLibrary.Utilities;
using DuoDeviceHealthLibrary.Utilities.Services;
using DuoDeviceHealthLibrary.Utilities.Services.Certificates;
using DuoDeviceHealthLibrary.Web;
using Fluxor;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text;

namespace AgentDetectionUtility.Extensions;

/// <summary>
/// Provides extension methods for the <see cref="IServiceCollection"/> to encapsulate common IOC registration logic.
/// </summary>
[SupportedOSPlatform("windows10.0.15063")]
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddServices(this IServiceCollection services)
    {
        // Every registration in this chain is a singleton, so each resolution within one provider
        // returns the same instance, and the order of these calls has no effect on resolution.
        return services.AddSingleton<IBaseHTTPClient, DuoHTTPClient>()
                .AddSingleton<IUpdateAvailableService, UpdateAvailableService>()
                .AddSingleton<ISignedCmsService, SignedCmsService>()
                .AddSingleton<IAuthenticodeCertificateService, AuthenticodeCertificateService>()
                .AddSingleton<IServerCertificateService, ServerCertificateService>(sp =>
                {
                    // The factory runs on first resolution, not at registration, so
                    // IResourcesService only has to be registered by then, as it is further down
                    // this chain; the pinned CA certificates are loaded once and kept by the
                    // singleton.
                    IResourcesService resourcesService = sp.GetRequiredService<IResourcesService>();
                    return new ServerCertificateService(resourcesService.LoadPinnedCaCertificatesFromResources());
                })
                .AddSingleton<IProcessInfoService, ProcessInfoService>()
                .AddSingleton<IUserService, UserService>()
                .AddSingleton<IWindowsIdentityFactory, WindowsIdentityFactory>()
                .AddSingleton<ILocalDataService, LocalDataService>()
                .AddSingleton<IFileSignatureVerifier, FileSignatureVerifier>()
                .AddSingleton<IFileSignatureCatalogLocator, FileSignatureCatalogLocator>()
                .AddSingleton<IConnectionService, ConnectionService>()
                .AddSingleton<IBannerService, BannerService>()
                .AddSingleton<INavigationService, NavigationService>()
                .AddSingleton<IAgentConfigFileService<WindowsSecurityAgentConfig>, WindowsAgentConfigFileService>()
                .AddSingleton<IFileDialogWrapper, FileDialogWrapper>()
                .AddSingleton<IFileService, FileService>()
                .AddSingleton<ISerializeService, SerializeService>()
                .AddSingleton<ISecurityCenterService, SecurityCenterService>()
                .AddSingleton<WindowsSecurityAgentConfigService>()
                .AddSingleton<IQualysManifestVersionsService, QualysManifestVersionsService>()
                .AddSingleton<ISqliteDbService, SqliteDbService>()
                .AddSingleton<ISystemService, SystemService>()
                .AddSingleton<IUserConsentVerifierWrapper, UserConsentVerifierWrapper>()
                .AddSingleton<IProcessFactory, ProcessFactory> ()
                .AddSingleton<IProcessService, ProcessService> ()
                .AddSingleton<IResourcesService, ResourcesService> ()
                .AddSingleton<IHashingService, HashingService> ()
                .AddSingleton<IMarshalWrapper, MarshalWrapper> ()
                .AddSingleton<IWin32Wrapper, Win32Wrapper> ()
                .AddSingleton<IServiceController, ServiceControllerAdapter> ()
                .AddSingleton<IWmiService, WmiService> ()
                .AddSingleton<IRegistryService, RegistryService> ();
    }

    public static IServiceCollection AddAgentScanner(this IServiceCollection services)
    {
        services.AddSingleton<WindowsDefenderVersionsRetriever>()
                .AddSingleton<RegistryVersionsRetriever>()
                .AddSingleton<QualysCloudAgentVersionsRetriever>()
                .AddSingleton<IDictionary<string, IWindowsVersionsRetriever>>(sp =>
                {
                    // The keys are the retriever class names produced by nameof, so lookups must
                    // use those exact strings; each value is the same singleton instance
                    // registered just above.
                    return new Dictionary<string, IWindowsVersionsRetriever>
                    {
                        { nameof(RegistryVersionsRetriever), sp.GetRequiredService<RegistryVersionsRetriever>() },
                        { nameof(WindowsDefenderVersionsRetriever), sp.GetRequiredService<WindowsDefenderVersionsRetriever>() },
                        { nameof(QualysCloudAgentVersionsRetriever), sp.GetRequiredService<QualysCloudAgentVersionsRetriever>() }
                    };
                });

        // A temporary provider is built from the registrations so far, so ISystemService must
        // already be registered or GetRequiredService throws InvalidOperationException; anything
        // it creates is disposed with it when the method returns and is not shared with the
        // application's final container.
        using var serviceProvider = services.BuildServiceProvider();
        var systemService = serviceProvider.GetRequiredService<ISystemService>();
        // The check runs once at startup and fixes which scanner every later resolution gets: the
        // server scanner on a server, the desktop scanner otherwise.
        if (systemService.IsWindowsServer())
        {
            services.AddSingleton<ISecurityAgentScanner<WindowsSecurityAgentDefinition>, WindowsServerSecurityAgentScanner>();
        }
        else
        {
            services.AddSingleton<ISecurityAgentScanner<WindowsSecurityAgentDefinition>, WindowsDesktopSecurityAgentScanner>();
        }

        return services;
    }

    public static IServiceCollection AddAgentDefinitionManager(this IServiceCollection services)
    {
        IEnumerable<WindowsSecurityAgentDefinition> embeddedAgentDefinitions;
        // As in AddAgentScanner, this temporary provider needs WindowsSecurityAgentConfigService,
        // registered by AddServices, to exist already.
        using var serviceProvider = services.BuildServiceProvider();
        var securityAgentConfigService = serviceProvider.GetRequiredService<WindowsSecurityAgentConfigService>();
        // The manifest resource name must match the embedded file's namespace-qualified name
        // exactly; the JSON is read as UTF-8 and parsed here, once, before the manager is ever
        // resolved.
        using (var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AgentDetectionUtility.Resources.security.agents.json"))
        using (var reader = new StreamReader(resourceStream, Encoding.UTF8))
        {
            var json = reader.ReadToEnd();
            embeddedAgentDefinitions = securityAgentConfigService.LoadAgentDefinitions(json);
        }

        // The closure captures the definitions parsed above, so every resolution of this singleton
        // starts from the embedded set loaded at registration time.
        services.AddSingleton<ISecurityAgentDefinitionManager<WindowsSecurityAgentDefinition>>(sp =>
        {
            // GetService returns null instead of throwing when IBaseHTTPClient is not registered,
            // unlike the GetRequiredService lookups that follow.
            var httpClient = sp.GetService<IBaseHTTPClient>();
            var retryPolicy = ResilienceUtilities.GetSecurityAgentDefinitionsRetryPolicy();
            var hashingService = sp.GetRequiredService<IHashingService>();

            return new WindowsSecurityAgentDefinitionManager(httpClient,
                                                             retryPolicy,
                                                             hashingService,
                                                             sp.GetRequiredService<WindowsSecurityAgentConfigService>(),
                                                             embeddedAgentDefinitions);
        });

        return services;
    }

    public static IServiceCollection AddFluxor(this IServiceCollection services)
    {
        return services.AddFluxor(o =>
          {
              // Scanning the assembly that contains App picks up the Fluxor features, reducers and
              // effects declared in this application.
              o.ScanAssemblies(typeof(App).Assembly);
              o.WithLifetime(Fluxor.StoreLifetime.Singleton);
          }).AddSingleton<IStore<AppState>>(sp =>
          {
              // Needed to ensure that the store is a singleton
              return new Store<AppState>(sp.GetRequiredService<Fluxor.IDispatcher>(),
                                         sp.GetRequiredService<Fluxor.IState<AppState>>());
          });
    }

    public static IServiceCollection AddViewModels(this IServiceCollection services)
    {
        // Each resolution of these transient view models creates a new instance with its own
        // state. The two Func factories are singletons, but each call runs GetRequiredService on a
        // transient item type. Each call therefore returns a new FormServiceItemViewModel or
        // FormRegistryItemViewModel, so a parent can create any number of list items.
        return services.AddTransient<MainWindowViewModel>()
                        .AddTransient<HomeViewModel>()
                        .AddTransient<LoadVerifiedAgentViewModel>()
                        .AddTransient<BannerViewModel>()
                        .AddTransient<AgentNameViewModel>()
                        .AddTransient<AppVersionLabelViewModel>()
                        .AddTransient<SecurityCenterLabelViewModel>()
                        .AddTransient<SecurityScannerResultsViewModel>()
                        .AddTransient<AgentLoadPanelViewModel>()
                        .AddTransient<AgentFormViewModel>()
                        .AddTransient<FormTextItemViewModel>()
                        .AddTransient<FormSuggestionTextItemViewModel>()
                        .AddTransient<FormCheckBoxItemViewModel>()
                        .AddTransient<FormSuggestionTextItemViewModel>()
                        .AddTransient<DesktopSupportedViewModel>()
                        .AddTransient<ServerSupportedViewModel>()
                        .AddTransient<FormServicesViewModel>()
                        .AddSingleton<Func<FormServiceItemViewModel>>(sp => () => { return sp.GetRequiredService<FormServiceItemViewModel>(); })
                        .AddTransient<FormServiceItemViewModel>()
                        .AddTransient<FormRegistryKeysViewModel>()
                        .AddSingleton<Func<FormRegistryItemViewModel>>(sp => () => { return sp.GetRequiredService<FormRegistryItemViewModel>(); })
                        .AddTransient<FormRegistryItemViewModel>()
                        .AddTransient<FormEditionsSupportedItemViewModel>();
    }

    public static IServiceCollection AddPages(this IServiceCollection services)
    {
        // The pages are transient, so each resolution yields a new page instance.
        return services.AddTransient<Home>()
                       .AddTransient<LoadVerifiedAgent>();
    }
}
