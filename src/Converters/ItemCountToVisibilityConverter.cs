/*
 * WPF value converter that shows or collapses an element based on an item count from a binding.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AgentDetectionUtility.Converters
{
    public class ItemCountToVisibilityConverter : IValueConverter
    {
        public int VisibleCount { get; set; }

        public ItemCountToVisibilityConverter()
        {
            // Defaults to when there are zero items in the collection
            VisibleCount = 0;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The element shows only when the count is strictly greater than VisibleCount: with
            // the default 0, a count of 0 collapses and 1 shows. A null or non-int value makes the
            // unboxing cast throw.
            return ((int)value) > VisibleCount ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
