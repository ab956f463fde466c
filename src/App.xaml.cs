/*
 * Starts the application: it builds the dependency injection container, initializes the Fluxor
 * store, opens the main window on the home page and finally runs the update check. The order
 * matters. The store must be ready before any view model dispatches, and the update check runs
 * last so the window is already visible while it waits on the network.
 */
using System.Runtime.Versioning;
using System.Windows;
using AgentDetectionUtility.Extensions;
using AgentDetectionUtility.UI;
using AgentDetectionUtility.ViewModels;
using AgentDetectionUtility.ViewModels.Pages;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace AgentDetectionUtility
{
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class App : Application
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var services = new ServiceCollection()
                .AddServices()
                .AddAgentScanner()
                .AddAgentDefinitionManager()
                .AddFluxor()
                .AddViewModels()
                .AddPages()
                .BuildServiceProvider();
            // The same provider is also given to the toolkit's Ioc.Default, so code that resolves
            // services without constructor injection gets the same registrations.
            Ioc.Default.ConfigureServices(services);

            // Nothing may dispatch before the store is initialized.
            await services.GetRequiredService<Fluxor.IStore>().InitializeAsync();

            var mainWindowViewModel = services.GetRequiredService<MainWindowViewModel>();
            MainWindow = new MainWindow { DataContext = mainWindowViewModel };
            MainWindow.Show();
            // Navigation to the home page happens only after the main window exists and has been
            // shown.
            services.GetRequiredService<INavigationService>().Navigate<HomeViewModel>();

            await mainWindowViewModel.CheckForUpdateAsync();
        }
    }
}
