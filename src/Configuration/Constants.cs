/*
 * Groups constant values by feature: banner timing, suggestion box sizing and the location of the
 * update feed.
 */
namespace AgentDetectionUtility.Configuration
{
    public static class Constants
    {
        public static class Banner
        {
            /// <summary>
            /// Default dismiss delay used by every IBannerService show method, which is eight
            /// seconds.
            /// </summary>
            public const int DefaultBannerCloseTimeInMs = 8000;
        }

        public static class SuggestionBox
        {
            public const int DefaultSuggestionsMaxHeight = 70;
        }

        public static class UpdateFeed
        {
            public const string LatestFeedUrl =
                "https://downloads.example/SecurityAgentDetectionUtility-appcast-v1-windows-latest.json";
        }
    }
}
