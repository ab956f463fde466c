/*
 * Mirrors the store's banner into bindable properties for the banner view and routes its dismiss
 * command to the banner service. Changes flow one way: the service dispatches, the reducer stores
 * the banner, and the observer here copies its fields.
 */
using System.Runtime.Versioning;

using AgentDetectionUtility.Models;
using AgentDetectionUtility.Services;
using AgentDetectionUtility.State;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AgentDetectionUtility.ViewModels
{
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class BannerViewModel : BaseViewModel
    {
        private readonly IBannerService _bannerService;

        [ObservableProperty]
        private BannerSeverity _severity;

        [ObservableProperty]
        private string? _title;

        [ObservableProperty]
        private string? _body;

        [ObservableProperty]
        private bool _isVisible;

        public BannerViewModel(IStore<AppState> store, IBannerService bannerService)
        {
            _bannerService = bannerService;

            RegisterStateObserver(store, s => new { s.Banner }, s =>
            {
                // With no banner in state, the view shows nothing: severity falls back to Info,
                // title and body to null, and visibility to false.
                Severity = s.Banner?.Severity ?? BannerSeverity.Info;
                Title = s.Banner?.Title;
                Body = s.Banner?.Body;
                IsVisible = s.Banner?.IsVisible ?? false;
            });
        }

        [RelayCommand]
        private void Dismiss()
        {
            _bannerService.Dismiss();
        }
    }
}
