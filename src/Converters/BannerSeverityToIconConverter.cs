/*
 * WPF value converter that picks one of four icons, set as properties on the converter instance,
 * from a BannerSeverity bound value to show beside a banner.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using AgentDetectionUtility.Models;

namespace AgentDetectionUtility.Converters
{
    public class BannerSeverityToIconConverter : IValueConverter
    {
        public ImageSource InfoIcon { get; set; }
        public ImageSource SuccessIcon { get; set; }
        public ImageSource WarnIcon { get; set; }
        public ImageSource ErrorIcon { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is BannerSeverity severity)
            {
                // An enum value outside the four named members falls back to the info icon rather
                // than returning null.
                return severity switch
                {
                    BannerSeverity.Info => InfoIcon,
                    BannerSeverity.Success => SuccessIcon,
                    BannerSeverity.Warn => WarnIcon,
                    BannerSeverity.Error => ErrorIcon,
                    _ => InfoIcon,
                };
            }
            // Null or any non-BannerSeverity value also gives InfoIcon, which is itself null if
            // that property was never set.
            return InfoIcon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
