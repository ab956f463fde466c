/*
 * Backs the main window by exposing the banner view model and running the startup update check. A
 * failed check is only logged as a warning and never shown to the user. An available update is
 * announced through the banner service.
 */
using System.Runtime.Versioning;

using AgentDetectionUtility.Services;

using DuoDeviceHealthLibrary.Logging;

namespace AgentDetectionUtility.ViewModels
{
    [SupportedOSPlatform("windows10.0.15063")]
    public class MainWindowViewModel : BaseViewModel
    {
        private static readonly ILog _logger = LogManager.GetLogger<MainWindowViewModel>();

        private readonly IUpdateAvailableService _updateAvailableService;
        private readonly IBannerService _bannerService;

        public BannerViewModel Banner { get; }

        public MainWindowViewModel(BannerViewModel banner,
                                   IUpdateAvailableService updateAvailableService,
                                   IBannerService bannerService)
        {
            Banner = banner;
            _updateAvailableService = updateAvailableService;
            _bannerService = bannerService;
        }

        /// <summary>
        /// Shows a banner, open until dismissed, that links the download of a newer version.
        /// </summary>
        public async Task CheckForUpdateAsync()
        {
            // This call does not throw, because the service folds every failure into ErrorMessage.
            var result = await _updateAvailableService.CheckForUpdateAsync();
            if (result.ErrorMessage is not null)
            {
                // Nothing reaches the user here, so a start without network access shows no
                // banner.
                _logger.Warn($"Update check failed: {result.ErrorMessage}");
            }
            else if (result.IsUpdateAvailable)
            {
                _bannerService.ShowInfo("Update available",
                                        $"Version {result.LatestVersion} is available. [Download]({result.DownloadUrl})",
                                        false);
            }
        }
    }
}
