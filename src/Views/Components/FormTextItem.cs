/*
 * Declares a labelled form field control whose label text, label width and required-marker
 * visibility are WPF dependency properties, so markup can bind, style or animate them. The CLR
 * properties only wrap GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
namespace AgentDetectionUtility.Views.Components;
/// <summary>
/// Interaktionslogik für FormTextItem.xaml
/// </summary>
public partial class FormTextItem : UserControl
{
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
        nameof(Label),
        typeof(string),
        typeof(FormTextItem)
    );

    /// <summary>
    /// Unset, the label is 128 device-independent units wide. The literal is cast to double because
    /// a metadata default must match the registered type, or registration throws.
    /// </summary>
    public static readonly DependencyProperty LabelWidthProperty = DependencyProperty.Register(
        nameof(LabelWidth),
        typeof(double),
        typeof(FormTextItem),
        new PropertyMetadata((double)128)
    );

    /// <summary>
    /// Defaults to Hidden rather than Collapsed, so the required marker keeps its layout space
    /// while not shown.
    /// </summary>
    public static readonly DependencyProperty RequiredVisibilityProperty = DependencyProperty.Register(
        nameof(RequiredVisibility),
        typeof(Visibility),
        typeof(FormTextItem),
        new PropertyMetadata(Visibility.Hidden)
    );

    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public double LabelWidth
    {
        get => (double)GetValue(LabelWidthProperty);
        set => SetValue(LabelWidthProperty, value);
    }

    public Visibility RequiredVisibility
    {
        get => (Visibility)GetValue(RequiredVisibilityProperty);
        set => SetValue(RequiredVisibilityProperty, value);
    }

    public FormTextItem()
    {
        InitializeComponent();
    }
}
