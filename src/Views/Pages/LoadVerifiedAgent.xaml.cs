/*
 * Code-behind for the page that lists verified agents. It only loads its XAML, and the
 * ViewModelMapping attribute pairs it with LoadVerifiedAgentViewModel.
 */
using System.Windows.Controls;
using AgentDetectionUtility.Attributes;
using AgentDetectionUtility.ViewModels.Pages;

namespace AgentDetectionUtility.Views.Pages;

[ViewModelMapping(typeof(LoadVerifiedAgentViewModel))]
public partial class LoadVerifiedAgent : Page
{
    public LoadVerifiedAgent()
    {
        InitializeComponent();
    }
}
