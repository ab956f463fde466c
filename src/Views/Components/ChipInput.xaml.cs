using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using AgentDetectionUtility.Configuration;
using AgentDetectionUtility.Views.Adorners;

namespace AgentDetectionUtility.Views.Components;

/// <summary>
/// Chips, each with a remove button, and a text box whose text becomes a new chip on Enter or when
/// a suggestion is picked. Derived controls say how a suggestion is shown and matched.
/// </summary>
public abstract partial class ChipInput : UserControl
{
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
        nameof(ItemsSource),
        typeof(IEnumerable),
        typeof(ChipInput));

    public static readonly DependencyProperty GetSuggestionsProperty = DependencyProperty.Register(
        nameof(GetSuggestions),
        typeof(Func<IEnumerable<object>>),
        typeof(ChipInput));

    /// <summary>
    /// Executed with the text box's text to add a chip.
    /// </summary>
    public static readonly DependencyProperty AddItemCommandProperty = DependencyProperty.Register(
        nameof(AddItemCommand),
        typeof(ICommand),
        typeof(ChipInput));

    private bool _adornerLoaded;

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public Func<IEnumerable<object>> GetSuggestions
    {
        get => (Func<IEnumerable<object>>)GetValue(GetSuggestionsProperty);
        set => SetValue(GetSuggestionsProperty, value);
    }

    public ICommand AddItemCommand
    {
        get => (ICommand)GetValue(AddItemCommandProperty);
        set => SetValue(AddItemCommandProperty, value);
    }

    protected abstract FrameworkElement? BuildSuggestionRow(object suggestion);

    protected abstract bool ShouldDisplaySuggestion(object suggestion, string inputText);

    /// <summary>
    /// The text a picked suggestion puts into the text box.
    /// </summary>
    protected abstract string GetSuggestionKey(object suggestion);

    private void InputTextBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            AddInputAsChip();
        }
    }

    private void AddInputAsChip()
    {
        if (AddItemCommand?.CanExecute(InputTextBox.Text) == true)
        {
            AddItemCommand.Execute(InputTextBox.Text);
        }
        InputTextBox.Clear();
    }

    private void InputTextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        // As in SuggestionTextBox: the adorner is made once, when an adorner layer exists.
        var adornerLayer = AdornerLayer.GetAdornerLayer(InputTextBox);
        if (_adornerLoaded || GetSuggestions is null || adornerLayer is null)
        {
            return;
        }

        _adornerLoaded = true;
        var adorner = new SuggestionBoxAdorner<TextBox, FrameworkElement, object>(
            InputTextBox,
            InputTextBox,
            InputTextBox.ActualWidth,
            GetSuggestions,
            ShouldDisplaySuggestion,
            GetSuggestionKey,
            suggestion => BuildSuggestionRow(suggestion)!,
            Constants.SuggestionBox.DefaultSuggestionsMaxHeight,
            AddInputAsChip);
        adornerLayer.Add(adorner);
        adorner.UpdateSuggestionsBox();
    }
}
