/*
 * Validated form view model exposing one observable text value, marked for Windows 10.0.15063 and
 * later.
 */
using System.Runtime.Versioning;

using CommunityToolkit.Mvvm.ComponentModel;

namespace AgentDetectionUtility.ViewModels.Components
{
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class FormTextItemViewModel : ValidatedBaseViewModel
    {
        [ObservableProperty]
        private string? _text;
    }
}
