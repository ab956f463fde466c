/*
 * Immutable banner snapshot held in AppState; hiding it sets IsVisible to false and keeps the
 * text.
 */
using AgentDetectionUtility.Models;

namespace AgentDetectionUtility.State
{
    public record BannerState
    {
        public BannerSeverity Severity { get; init; }
        public string? Title { get; init; }
        public string? Body { get; init; }
        public bool IsVisible { get; init; }
    }
}
