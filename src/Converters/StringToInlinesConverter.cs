/*
 * WPF value converter that turns bound text into a list of Inline elements for rich display,
 * delegating the parsing to StringToInlineUtilities.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Versioning;
using System.Windows.Data;
using System.Windows.Documents;
using DuoDeviceHealthLibrary.Logging;
using AgentDetectionUtility.Utilities;

namespace AgentDetectionUtility.Converters
{
    [SupportedOSPlatform("windows10.0.15063")]
    public class StringToInlinesConverter : IValueConverter
    {
        /// <summary>
        /// One logger is shared by all instances of the converter.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger<StringToInlinesConverter>();
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-string and empty values give an empty list, so the target shows nothing
            // instead of failing.
            if (value is not string strVal || string.IsNullOrEmpty(strVal))
            {
                return new List<Inline>();
            }

            try
            {
                return StringToInlineUtilities.ConvertStringToInlines(strVal);
            }
            catch (Exception ex)
            {
                // If parsing throws, the error is logged and the whole text is shown as a single
                // plain Run, so the user still sees the content unformatted.
                _logger.Error("Failed to generate Inlines from source text, displaying raw text", ex);
                return new List<Inline> { new Run(strVal) };
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
