/*
 * Code-behind for the Home page. It only loads its XAML, and the ViewModelMapping attribute pairs
 * the page with HomeViewModel.
 */
using System.Windows.Controls;
using AgentDetectionUtility.Attributes;
using AgentDetectionUtility.ViewModels.Pages;

namespace AgentDetectionUtility.Views.Pages;

[ViewModelMapping(typeof(HomeViewModel))]
public partial class Home : Page
{
    public Home()
    {
        InitializeComponent();
    }
}
