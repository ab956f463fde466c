/*
 * Specializes the chip input for picking services. Suggestions implementing IServiceController
 * show as a bold display name over the service name, match on either name, and are keyed by the
 * service name. Any other suggestion object gets no row, is never displayed and maps to an empty
 * key.
 */
using System;
using DuoDeviceHealthLibrary.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace AgentDetectionUtility.Views.Components;

public class ServicesChipInput : ChipInput
{
    public ServicesChipInput()
    {
        InitializeComponent();
    }

    protected override FrameworkElement? BuildSuggestionRow(object suggestion)
    {
        if (suggestion is IServiceController suggestedService)
        {
            var result = new StackPanel()
            {
                ToolTip = $"Display name: {suggestedService.DisplayName}\r\nService name: {suggestedService.ServiceName}",
            };

            result.Children.Add(new TextBlock()
            {
                Text = suggestedService.DisplayName,
                FontWeight = FontWeights.SemiBold
            });
            result.Children.Add(new TextBlock()
            {
                Text = $"({suggestedService.ServiceName})"
            });
            return result;
        }

        return null;
    }

    /// <summary>
    /// A picked service fills in its service name, the name a definition requires.
    /// </summary>
    protected override string GetSuggestionKey(object suggestion)
    {
        return suggestion is IServiceController suggestedService ? suggestedService.ServiceName : string.Empty;
    }

    protected override bool ShouldDisplaySuggestion(object suggestion, string inputText)
    {
        if (suggestion is IServiceController suggestedService)
        {
            // This is a case-insensitive substring match on either name, so input "spool" matches
            // service "Spooler". The suggestion is dropped once the input equals the service name
            // exactly, compared case-sensitively, so "Spooler" hides it but "spooler" does not.
            return (suggestedService.ServiceName.Contains(inputText, StringComparison.OrdinalIgnoreCase) ||
                    suggestedService.DisplayName.Contains(inputText, StringComparison.OrdinalIgnoreCase))
                    && inputText != suggestedService.ServiceName;
        }
        return false;
    }
}
