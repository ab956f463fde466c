/*
 * Converts text containing markdown-style [label](url) links into WPF inlines: plain text becomes
 * Run elements and each link becomes a Hyperlink that opens through the shell. Only absolute https
 * URIs are accepted. AssertEmbeddedUrisAreSupported lets callers check a string in advance, and
 * CreateHyperlink checks again while converting, so a bad link throws instead of producing output.
 * If a link fails to open, the error is logged and shown in an error banner.
 */
using AgentDetectionUtility.Services;
using CommunityToolkit.Mvvm.DependencyInjection;
using DuoDeviceHealthLibrary.Logging;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using System.Windows.Documents;

namespace AgentDetectionUtility.Utilities
{
    [SupportedOSPlatform("windows10.0.15063")]
    public static partial class StringToInlineUtilities
    {
        static readonly ILog _logger = LogManager.GetLogger(nameof(StringToInlineUtilities));
        private static readonly List<string> _supportedUriSchemes =
        [
            Uri.UriSchemeHttps
        ];

        /// <summary>
        /// Group 1 is the label (one or more characters other than ']') and group 2 is the URL (one
        /// or more characters other than ')'). A URL that contains ')' is therefore cut short at
        /// that point.
        /// </summary>
        [GeneratedRegex(@"\[([^\]]+)\]\(([^\)]+)\)", RegexOptions.Compiled)]
        private static partial Regex MarkdownLinkRegex();
        
        public static void AssertEmbeddedUrisAreSupported(string text)
        {
            var matches = MarkdownLinkRegex().Matches(text);
            foreach (Match match in matches)
            {
                // The Uri constructor throws for relative or malformed URLs, and does so before
                // the scheme check runs.
                AssertUriIsSupported(new Uri(match.Groups[2].Value, UriKind.Absolute));
            }
        }

        public static List<Inline> ConvertStringToInlines(string text)
        {
            var inlines = new List<Inline>();

            var matches = MarkdownLinkRegex().Matches(text);
            // Marks the end of the last match consumed, so the text between matches becomes Runs.
            // For "Go [x](u) now", the match at index 3 has length 6, which gives the Run "Go ",
            // then the link, then lastIndex 9 and the trailing Run " now".
            var lastIndex = 0;

            foreach (Match match in matches)
            {
                // Add the text before the link
                if (match.Index > lastIndex)
                {
                    var run = new Run(text.Substring(lastIndex, match.Index - lastIndex));
                    inlines.Add(run);
                }

                // Add the hyperlink
                var linkText = match.Groups[1].Value;
                var hyperlink = CreateHyperlink(match.Groups[2].Value, linkText);
                inlines.Add(hyperlink);

                lastIndex = match.Index + match.Length;
            }

            // Add any remaining text
            if (lastIndex < text.Length)
            {
                var run = new Run(text.Substring(lastIndex ));
                inlines.Add(run);
            }

            return inlines;
        }

        static void AssertUriIsSupported(Uri uri)
        {
            // The comparison ignores case, so a scheme is accepted only if it equals https.
            if (!_supportedUriSchemes.Contains(uri.Scheme, StringComparer.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Unsupported uri scheme provided: " + uri.Scheme);
            }
        }

        static Hyperlink CreateHyperlink(string url, string displayText)
        {
            // This throws NotSupportedException for a non-https URL, or UriFormatException for a
            // non-absolute one, so ConvertStringToInlines fails for the whole string.
            AssertUriIsSupported(new Uri(url, UriKind.Absolute));

            var hyperlink = new Hyperlink(new Run(displayText))
            {
                NavigateUri = new Uri(url, UriKind.Absolute),
            };

            hyperlink.RequestNavigate += (sender, e) =>
            {
                try
                {
                    var psi = new ProcessStartInfo()
                    {
                        FileName = e.Uri.AbsoluteUri,
                        UseShellExecute = true
                    };
                    Process.Start(psi);
                    e.Handled = true;
                }
                catch (Exception ex)
                {
                    // On failure, e.Handled stays false. The user sees a banner that closes after
                    // the default time, and the exception is logged.
                    Ioc.Default.GetRequiredService<IBannerService>().ShowError("Link error", "Unable to open the link.", true, Configuration.Constants.Banner.DefaultBannerCloseTimeInMs);
                    _logger.Error("Failed to open URL", ex);
                }
            };
            
            return hyperlink;
        }
    }
}
