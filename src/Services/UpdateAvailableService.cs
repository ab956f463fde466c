/*
 * Fetches the update feed over HTTP and turns it into an UpdateCheckResult for the main window.
 * Every failure along the way is caught and reported through ErrorMessage instead of being thrown:
 * network errors, malformed JSON, a missing property or an unparsable version.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using AgentDetectionUtility.Models;
using DuoDeviceHealthLibrary.Web;

namespace AgentDetectionUtility.Services
{
    /// <summary>
    /// Reads the latest release feed, a JSON object with "version" and "url", and compares its
    /// version with the running assembly's.
    /// </summary>
    public class UpdateAvailableService : IUpdateAvailableService
    {
        private readonly IBaseHTTPClient _httpClient;

        public UpdateAvailableService(IBaseHTTPClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<UpdateCheckResult> CheckForUpdateAsync()
        {
            try
            {
                var feed = JsonDocument.Parse(await _httpClient.GetStringAsync(Configuration.Constants.UpdateFeed.LatestFeedUrl)).RootElement;
                var latestVersion = Version.Parse(feed.GetProperty("version").GetString()!);
                var runningVersion = typeof(UpdateAvailableService).Assembly.GetName().Version!;
                // The url property is read after the version, so a feed without it fails as a
                // whole even though its version parsed.
                return new UpdateCheckResult
                {
                    IsUpdateAvailable = latestVersion > runningVersion,
                    LatestVersion = latestVersion.ToString(),
                    DownloadUrl = feed.GetProperty("url").GetString()
                };
            }
            catch (Exception ex)
            {
                return new UpdateCheckResult { ErrorMessage = ex.Message };
            }
        }
    }
}
