/*
 * The four banner severity levels; the converters map each to a brush and an icon.
 */
using System.Windows;

namespace AgentDetectionUtility.Models
{
    public enum BannerSeverity
    {
        Info,
        Success,
        Warn,
        Error
    }
}
