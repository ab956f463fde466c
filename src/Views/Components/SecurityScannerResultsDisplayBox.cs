/*
 * Code-behind for a results display control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace AgentDetectionUtility.Views.Components;
/// <summary>
/// Interaction logic for SecurityScannerResultsDisplayBox.xaml
/// </summary>
public partial class SecurityScannerResultsDisplayBox : UserControl
{
    public SecurityScannerResultsDisplayBox()
    {
        InitializeComponent();
    }

}
