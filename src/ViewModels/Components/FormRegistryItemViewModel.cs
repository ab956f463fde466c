/*
 * One editable row for a registry status indicator. Key, Subkey and ExpectedValue bind to text
 * fields, and each change is written straight into the config entry the row holds. That entry is
 * the same object stored in AppState, so edits reach the state without any action being
 * dispatched. Validate runs the model validator on the entry and sets the first message for each
 * field.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Versioning;

using AgentDetectionUtility.State;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.DataAnnotations;

namespace AgentDetectionUtility.ViewModels.Components
{
    /// <summary>
    /// One registry status indicator row. Its entry is the one the state holds, and each edit is
    /// written to it in place.
    /// </summary>
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class FormRegistryItemViewModel : BaseViewModel, IConfigBoundViewModel<WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig>
    {
        private readonly IStore<AppState> _store;
        /// <summary>
        /// Starts as an empty entry until FormRegistryKeysViewModel assigns the state's entry
        /// through Config.
        /// </summary>
        private WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig _config = new();

        [ObservableProperty]
        private string? _key;

        [ObservableProperty]
        private string? _subkey;

        [ObservableProperty]
        private string? _expectedValue;

        [ObservableProperty]
        private string? _keyValidationMessage;

        [ObservableProperty]
        private string? _subkeyValidationMessage;

        [ObservableProperty]
        private string? _expectedValueValidationMessage;

        public FormRegistryItemViewModel(IStore<AppState> store)
        {
            _store = store;
        }

        public WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig Config
        {
            get => _config;
            set
            {
                // The field is replaced before the properties are set. The change hooks below then
                // write the new entry's own values into itself and never into the previous entry.
                _config = value;
                Key = value.Key;
                Subkey = value.Subkey;
                ExpectedValue = value.ExpectedValue;
            }
        }

        partial void OnKeyChanged(string? value) => _config.Key = value;

        partial void OnSubkeyChanged(string? value) => _config.Subkey = value;

        partial void OnExpectedValueChanged(string? value) => _config.ExpectedValue = value;

        public bool Validate()
        {
            var isValid = ModelValidator.ModelValid(Config, out var results);
            KeyValidationMessage = GetValidationMessage(results, nameof(Config.Key));
            SubkeyValidationMessage = GetValidationMessage(results, nameof(Config.Subkey));
            ExpectedValueValidationMessage = GetValidationMessage(results, nameof(Config.ExpectedValue));
            return isValid;
        }

        public void ClearValidationMessages()
        {
            KeyValidationMessage = null;
            SubkeyValidationMessage = null;
            ExpectedValueValidationMessage = null;
        }

        [RelayCommand]
        private void RemoveItem()
        {
            // Removal is by reference, so exactly this row's entry leaves the list even if another
            // row holds equal values.
            _store.Dispatch(new RemoveRegistryAction { Registry = Config });
        }

        private static string? GetValidationMessage(List<ValidationResult> results, string memberName)
        {
            // Takes the first error naming the member, or null when that field passed.
            return results.FirstOrDefault(r => r.MemberNames.Contains(memberName))?.ErrorMessage;
        }
    }
}
