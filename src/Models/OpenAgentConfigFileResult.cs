namespace AgentDetectionUtility.Models
{
    /// <summary>
    /// The config read from a file and its path, or an error for a file that isn't a saved config;
    /// all empty when the dialog was cancelled.
    /// </summary>
    public class OpenAgentConfigFileResult<TAgentConfig>
    {
        public TAgentConfig? Config { get; init; }
        public string? FilePath { get; init; }
        public string? ErrorMessage { get; init; }
    }
}
