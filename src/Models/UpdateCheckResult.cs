/*
 * Holds an update check's outcome: whether an update exists, its version, download URL or error.
 */
using System.Text.Json.Serialization;

namespace AgentDetectionUtility.Models;

public class UpdateCheckResult
{
    public bool IsUpdateAvailable { get; set; }
    public string? LatestVersion { get; set; }
    public string? DownloadUrl { get; set; }
    public string? ErrorMessage { get; set; }
}
