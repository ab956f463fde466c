/*
 * Declares a labelled text display control whose Label and DisplayText are WPF dependency
 * properties that markup can bind. The CLR properties only wrap GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
namespace AgentDetectionUtility.Views.Components;
/// <summary>
/// Interaktionslogik für TextDisplay.xaml
/// </summary>
public partial class TextDisplay : UserControl
{
    /// <summary>
    /// Neither property here registers metadata, so both read as null until they are set or bound.
    /// </summary>
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
        nameof(Label),
        typeof(string),
        typeof(TextDisplay)
    );

    public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register(
        nameof(DisplayText),
        typeof(string),
        typeof(TextDisplay)
    );

    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }
    public string DisplayText
    {
        get => (string)GetValue(DisplayTextProperty);
        set => SetValue(DisplayTextProperty, value);
    }

    public TextDisplay()
    {
        InitializeComponent();
    }
}
