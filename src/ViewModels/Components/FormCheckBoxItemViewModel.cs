/*
 * Check box base whose generated IsChecked raises PropertyChanged only when the value actually
 * changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AgentDetectionUtility.ViewModels.Components
{
    public partial class FormCheckBoxItemViewModel : ValidatedBaseViewModel
    {
        [ObservableProperty]
        private bool _isChecked;
    }
}
