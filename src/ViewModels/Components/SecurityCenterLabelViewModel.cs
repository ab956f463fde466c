/*
 * Keeps the Security Center label field in step with the Fluxor store. Store changes to the label
 * update Text, and edits to Text dispatch SetSecurityCenterLabelAction. The field is disabled on
 * Windows Server or when the config marks desktop unsupported, and suggestions come from the
 * security center service only while it is enabled.
 */
using System.ComponentModel;
using System.Runtime.Versioning;

using AgentDetectionUtility.State;

using CommunityToolkit.Mvvm.ComponentModel;

using DuoDeviceHealthLibrary.Utilities.Services;

using Microsoft.Extensions.DependencyInjection;

namespace AgentDetectionUtility.ViewModels.Components
{
    [SupportedOSPlatform("windows10.0.15063")]
    public partial class SecurityCenterLabelViewModel : FormSuggestionTextItemViewModel
    {
        private readonly IStore<AppState> _store;
        private readonly ISecurityCenterService _securityCenterService;

        [ObservableProperty]
        private bool _isComponentEnabled;

        /// <summary>
        /// Read once at construction, so a server machine keeps the field disabled whatever the
        /// config says.
        /// </summary>
        private readonly bool _isWindowsServer;

        [ActivatorUtilitiesConstructor]
        public SecurityCenterLabelViewModel(IStore<AppState> store,
                                            ISecurityCenterService securityCenterService,
                                            ISystemService systemService)
        {
            _store = store;
            _securityCenterService = securityCenterService;
            _isWindowsServer = systemService.IsWindowsServer();
            // Sets the starting state until the DesktopSupported observer recomputes it.
            IsComponentEnabled = !_isWindowsServer;
            GetSuggestions = GetSecurityCenterLabelSuggestions;

            RegisterStateObserver(
                _store,
                s => new { s.Config.Windows.SecurityCenterLabel },
                (s) => Text = s.Config.Windows.SecurityCenterLabel);

            // A null DesktopSupported counts as supported: null on a desktop gives true && true,
            // so the field is enabled. False, or running on a server, disables it.
            RegisterStateObserver(
                _store,
                s => new { s.Config.Windows.DesktopSupported },
                (s) => IsComponentEnabled = s.Config.Windows.DesktopSupported.GetValueOrDefault(true) && !_isWindowsServer);

            PropertyChanged += SecurityCenterLabelViewModel_PropertyChanged;
        }

        /// <summary>
        /// Leaves the store and service unset and only logs outside design mode.
        /// </summary>
        public SecurityCenterLabelViewModel()
        {
            LogErrorIfNotDesignMode();
        }

        private IEnumerable<string> GetSecurityCenterLabelSuggestions()
        {
            // A disabled field gets no suggestions and skips the service call.
            if (!IsComponentEnabled)
            {
                return Array.Empty<string>();
            }

            return _securityCenterService.GetSecurityCenterLabels();
        }

        private void SecurityCenterLabelViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only Text changes go to the store, and IsComponentEnabled changes are ignored.
            if (e.PropertyName == nameof(Text))
            {
                _store.Dispatch(new SetSecurityCenterLabelAction
                {
                    SecurityCenterLabel = Text
                });
            }
        }
    }
}
