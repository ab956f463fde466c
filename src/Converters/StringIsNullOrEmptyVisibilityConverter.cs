/*
 * WPF value converter that hides an element whose bound text is missing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AgentDetectionUtility.Converters
{
    public class StringIsNullOrEmptyVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and empty strings collapse the element, while any other value shows it,
            // including a whitespace-only string or a non-string object.
            return value == null || (value is string str && string.IsNullOrEmpty(str)) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
