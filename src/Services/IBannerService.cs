/*
 * Contract for showing banner messages at the four BannerSeverity levels and for dismissing them.
 */
using AgentDetectionUtility.Models;

namespace AgentDetectionUtility.Services
{
    public interface IBannerService
    {
        void Dismiss();
        /// <summary>
        /// The body is optional, so a banner can have a title only. By default a banner asks to
        /// close after Constants.Banner.DefaultBannerCloseTimeInMs; pass false for
        /// dismissAfterTimeout to ask for no automatic close, or pass another delay in
        /// milliseconds.
        /// </summary>
        void ShowInfo(string title, string body = null, bool dismissAfterTimeout = true, 
            int dismissDelayInMs = Configuration.Constants.Banner.DefaultBannerCloseTimeInMs);
        void ShowWarning(string title, string body = null, bool dismissAfterTimeout = true, 
            int dismissDelayInMs = Configuration.Constants.Banner.DefaultBannerCloseTimeInMs);
        void ShowError(string title, string body = null, bool dismissAfterTimeout = true, 
            int dismissDelayInMs = Configuration.Constants.Banner.DefaultBannerCloseTimeInMs);
        void ShowSuccess(string title, string body = null, bool dismissAfterTimeout = true, 
            int dismissDelayInMs = Configuration.Constants.Banner.DefaultBannerCloseTimeInMs);
    }
}
