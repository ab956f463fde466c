/*
 * Extends a TextBox with a suggestion list drawn in an adorner. On focus, if a suggestion source
 * is set and an adorner layer can be found, it builds one SuggestionBoxAdorner from the source, a
 * filter, a TextBlock factory and the height limit. The filter keeps strings that contain the
 * input, ignoring case, unless they equal it exactly. The _adornerLoaded flag stops a second
 * adorner from being built on later focus events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using AgentDetectionUtility.Views.Adorners;

namespace AgentDetectionUtility.Views.Components;

public partial class SuggestionTextBox : TextBox
{
    /// <summary>
    /// Func which returns an IEnumerable&lt;string&gt; of suggestions.
    /// </summary>
    /// <remarks>
    /// The UI takes a snapshot of the modifiable collection before displaying them, so changes to
    /// that collection after suggestions are displayed will not be propagated to the UI.
    /// </remarks>
    public static readonly DependencyProperty GetSuggestionsProperty =
        DependencyProperty.Register(nameof(GetSuggestions), typeof(Func<IEnumerable<string>>),
                                    typeof(SuggestionTextBox));

    /// <summary>
    /// The value is read only when the adorner is created, so changing it afterwards does not
    /// affect an adorner that already exists.
    /// </summary>
    public static readonly DependencyProperty SuggestionsMaxHeightProperty =
        DependencyProperty.Register(
            nameof(SuggestionsMaxHeight),
            typeof(int),
            typeof(SuggestionTextBox),
            new PropertyMetadata(Configuration.Constants.SuggestionBox.DefaultSuggestionsMaxHeight));

    /// <summary>
    /// Set once an adorner has been added and never reset, so each instance gets at most one
    /// adorner.
    /// </summary>
    private bool _adornerLoaded;

    public SuggestionTextBox()
    {
        InitializeComponent();
    }

    public Func<IEnumerable<string>> GetSuggestions
    {
        get => (Func<IEnumerable<string>>)GetValue(GetSuggestionsProperty);
        set => SetValue(GetSuggestionsProperty, value);
    }

    public int SuggestionsMaxHeight
    {
        get => (int)GetValue(SuggestionsMaxHeightProperty);
        set => SetValue(SuggestionsMaxHeightProperty, value);
    }


    /// <summary>
    /// Example: for input "app", "Apple" and "snapper" are shown but "app" is hidden. The equality
    /// check is case-sensitive, so "App" is still shown for input "app".
    /// </summary>
    private bool ShouldDisplaySuggestion(string suggestion, string inputText)
    {
        return suggestion.Contains(inputText, StringComparison.OrdinalIgnoreCase) &&
               inputText != suggestion;
    }

    private void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        LoadAdorner();
    }

    private void LoadAdorner()
    {
        // Returning without setting the flag lets a later focus try again once GetSuggestions is
        // assigned.
        if (_adornerLoaded || GetSuggestions is null)
        {
            return;
        }

        var adornerLayer = AdornerLayer.GetAdornerLayer(this);
        // GetAdornerLayer returns null when no adorner layer is found above the control in the
        // visual tree. The flag stays false, so a later focus can retry.
        if (adornerLayer is null)
        {
            return;
        }

        _adornerLoaded = true;
        // Width is read once here and is NaN if it was never set explicitly. Each suggestion
        // string is wrapped in a TextBlock whose tooltip repeats the text.
        var adorner = new SuggestionBoxAdorner<SuggestionTextBox, TextBlock, string>(
                                                                                     this,
                                                                                     this,
                                                                                     Width,
                                                                                     GetSuggestions,
                                                                                     ShouldDisplaySuggestion,
                                                                                     s => s,
                                                                                     s => new
                                                                                         TextBlock
                                                                                         {
                                                                                             Text =
                                                                                                 s,
                                                                                             ToolTip
                                                                                                 =
                                                                                                 s,
                                                                                         },
                                                                                     SuggestionsMaxHeight);
        adornerLayer.Add(adorner);
        // Called only after the adorner is in the layer, so the first suggestion update runs with
        // the adorner already attached.
        adorner.UpdateSuggestionsBox();
    }
}
