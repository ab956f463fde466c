/*
 * Validated form view model that pairs a text value with an optional callback supplying suggestion
 * strings for it.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AgentDetectionUtility.ViewModels.Components
{
    public partial class FormSuggestionTextItemViewModel : ValidatedBaseViewModel
    {
        [ObservableProperty]
        private Func<IEnumerable<string>>? _getSuggestions;

        [ObservableProperty]
        private string? _text;
    }
}
