using CommunityToolkit.Mvvm.ComponentModel;

namespace AgentDetectionUtility.ViewModels.Components
{
    public partial class ValidatedBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// The field's validation message; null while it is valid.
        /// </summary>
        [ObservableProperty]
        private string? _validationMessage;
    }
}
