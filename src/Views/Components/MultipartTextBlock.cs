/*
 * Shows a bindable sequence of Inline elements in a TextBlock. Setting InlineList fires a change
 * callback that empties the block's Inlines and copies the new sequence in, so the shown text
 * follows the most recently assigned list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AgentDetectionUtility.Views.Components;

/// <summary>
/// TextBlock that accepts a list of Inline elements to be displayed as text
/// </summary>
public class MultipartTextBlock : TextBlock
{
    public static readonly DependencyProperty InlineListProperty = DependencyProperty.Register(
        nameof(InlineList),
        typeof(IEnumerable<Inline>),
        typeof(MultipartTextBlock),
        new PropertyMetadata(null, OnPropertyChanged));

    public IEnumerable<Inline> InlineList
    {
        get => (IEnumerable<Inline>)GetValue(InlineListProperty);
        set => SetValue(InlineListProperty, value);
    }

    private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is not MultipartTextBlock textBlock)
        {
            return;
        }

        // Clearing before adding means a null or non-sequence value leaves the block empty rather
        // than keeping the earlier parts.
        textBlock.Inlines.Clear();

        if (e.NewValue is IEnumerable<Inline> inlines)
        {
            textBlock.Inlines.AddRange(inlines);
        }
    }
}
