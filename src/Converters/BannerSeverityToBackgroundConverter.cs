/*
 * WPF value converter that picks one of four brushes, set as properties on the converter instance,
 * from a BannerSeverity bound value to colour a banner background.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using AgentDetectionUtility.Models;

namespace AgentDetectionUtility.Converters
{
    public class BannerSeverityToBackgroundConverter : IValueConverter
    {
        public SolidColorBrush InfoBrush { get; set; }
        public SolidColorBrush SuccessBrush { get; set; }
        public SolidColorBrush WarnBrush { get; set; }
        public SolidColorBrush ErrorBrush { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is BannerSeverity severity)
            {
                // An enum value outside the four named members falls back to the info brush rather
                // than returning null.
                return severity switch
                {
                    BannerSeverity.Info => InfoBrush,
                    BannerSeverity.Success => SuccessBrush,
                    BannerSeverity.Warn => WarnBrush,
                    BannerSeverity.Error => ErrorBrush,
                    _ => InfoBrush,
                };
            }
            // Null or any non-BannerSeverity value also gives InfoBrush, which is itself null if
            // that property was never set.
            return InfoBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
