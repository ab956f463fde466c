/*
 * Shows and hides the single app-wide banner by dispatching SetBannerAction to the store, so the
 * banner view model learns of every change through its state observer. Each Show call replaces
 * whatever banner is current. With dismissAfterTimeout set, Show also starts a delay whose
 * continuation hides the banner, but only if the banner is still the same instance.
 */
using System.Threading.Tasks;
using AgentDetectionUtility.Models;
using AgentDetectionUtility.State;

namespace AgentDetectionUtility.Services
{
    public class BannerService : IBannerService
    {
        private readonly IStore<AppState> _store;

        public BannerService(IStore<AppState> store)
        {
            _store = store;
        }

        public void Dismiss()
        {
            // With no banner in state, a default one is created. The copy keeps title, body and
            // severity and only turns IsVisible off.
            var banner = _store.GetState().Banner ?? new BannerState();
            _store.Dispatch(new SetBannerAction { Banner = banner with { IsVisible = false } });
        }

        public void ShowInfo(string title, string body = null, bool dismissAfterTimeout = true,
            int dismissDelayInMs = Configuration.Constants.Banner.DefaultBannerCloseTimeInMs) =>
            Show(BannerSeverity.Info, title, body, dismissAfterTimeout, dismissDelayInMs);

        public void ShowWarning(string title, string body = null, bool dismissAfterTimeout = true,
            int dismissDelayInMs = Configuration.Constants.Banner.DefaultBannerCloseTimeInMs) =>
            Show(BannerSeverity.Warn, title, body, dismissAfterTimeout, dismissDelayInMs);

        public void ShowError(string title, string body = null, bool dismissAfterTimeout = true,
            int dismissDelayInMs = Configuration.Constants.Banner.DefaultBannerCloseTimeInMs) =>
            Show(BannerSeverity.Error, title, body, dismissAfterTimeout, dismissDelayInMs);

        public void ShowSuccess(string title, string body = null, bool dismissAfterTimeout = true,
            int dismissDelayInMs = Configuration.Constants.Banner.DefaultBannerCloseTimeInMs) =>
            Show(BannerSeverity.Success, title, body, dismissAfterTimeout, dismissDelayInMs);

        private void Show(BannerSeverity severity, string title, string body, bool dismissAfterTimeout, int dismissDelayInMs)
        {
            var banner = new BannerState { Severity = severity, Title = title, Body = body, IsVisible = true };
            _store.Dispatch(new SetBannerAction { Banner = banner });

            // When dismissAfterTimeout is false, the banner stays until Dismiss is called.
            // Otherwise the continuation runs on a thread-pool thread, as TaskScheduler.Default
            // selects.
            if (dismissAfterTimeout)
            {
                // Hidden only if this banner is still the one showing; a newer banner keeps its own
                // timer.
                Task.Delay(dismissDelayInMs).ContinueWith(_ =>
                {
                    // This is a reference comparison, not record equality. Two Show calls with the
                    // same severity and text create equal records, and value equality would let
                    // the first timer hide the second banner early. A dismissed banner is also a
                    // new instance, so its timer does nothing.
                    if (ReferenceEquals(_store.GetState().Banner, banner))
                    {
                        Dismiss();
                    }
                }, TaskScheduler.Default);
            }
        }
    }
}
