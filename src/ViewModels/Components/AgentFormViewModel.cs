/*
 * Validates the agent configuration held in the application store and shows each error on the
 * matching child form view model. Validate clears old messages, then runs annotation-based
 * validation on the whole config and maps its failures to the name, install-name and
 * security-center fields. It checks the Windows section in detail only when the top-level results
 * flag it, then applies cross-field rules that annotations cannot express. Validate reads the
 * store, which only the injected constructor supplies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Versioning;
using AgentDetectionUtility.Services;
using AgentDetectionUtility.State;
using Microsoft.Extensions.DependencyInjection;
using DuoDeviceHealthLibrary.DataAnnotations;

namespace AgentDetectionUtility.ViewModels.Components
{
    [SupportedOSPlatform("windows10.0.15063")]
    public class AgentFormViewModel : BaseViewModel
    {
        private readonly IStore<AppState> _store;
        private readonly IBannerService _bannerService;

        public AgentNameViewModel AgentNameItem { get; }
        public AppVersionLabelViewModel AppVersionLabelItem { get; }
        public SecurityCenterLabelViewModel SecurityCenterLabelItem { get; }
        public FormEditionsSupportedItemViewModel EditionsSupportedItem { get; }
        public FormServicesViewModel ServicesItem { get; }
        public FormRegistryKeysViewModel RegistryKeysItem { get; }

        /// <summary>
        /// Marks this constructor as the one ActivatorUtilities uses when building the view model
        /// through dependency injection, rather than the parameterless one.
        /// </summary>
        [ActivatorUtilitiesConstructor]
        public AgentFormViewModel(
            IStore<AppState> store,
            IBannerService bannerService,
            AgentNameViewModel agentNameItem,
            AppVersionLabelViewModel appVersionLabelItem,
            SecurityCenterLabelViewModel securityCenterLabelItem,
            FormEditionsSupportedItemViewModel editionsSupportedItem,
            FormServicesViewModel servicesItem,
            FormRegistryKeysViewModel registryKeyItems)
        {
            _store = store;
            _bannerService = bannerService;

            AgentNameItem = agentNameItem;
            AppVersionLabelItem = appVersionLabelItem;
            SecurityCenterLabelItem = securityCenterLabelItem;
            EditionsSupportedItem = editionsSupportedItem;
            ServicesItem = servicesItem;
            RegistryKeysItem = registryKeyItems;
        }

        /// <summary>
        /// Builds default child view models for design-time use; the store and banner service stay
        /// unset here.
        /// </summary>
        public AgentFormViewModel()
        {
            LogErrorIfNotDesignMode();
            AgentNameItem = new AgentNameViewModel();
            AppVersionLabelItem = new AppVersionLabelViewModel();
            SecurityCenterLabelItem = new SecurityCenterLabelViewModel();
            EditionsSupportedItem = new FormEditionsSupportedItemViewModel();
            ServicesItem = new FormServicesViewModel();
            RegistryKeysItem = new FormRegistryKeysViewModel();
        }

        public bool Validate()
        {
            // Each step is combined with the non-short-circuiting &=, so every check runs even
            // after an earlier failure and all messages appear at once.
            var result = true;
            // Clearing first keeps messages from a previous run from lingering on fields that are
            // now valid.
            ClearValidationMessages();
            var config = _store.GetState().Config;
            result &= ModelValidator.ModelValid(config, out var configResults);
            result &= SetModelValidationResults(config, configResults);
            result &= SetAdditionalValidations(config);
            return result;
        }

        public void ClearValidationMessages()
        {
            AgentNameItem.ValidationMessage = null;
            AppVersionLabelItem.ValidationMessage = null;
            SecurityCenterLabelItem.ValidationMessage = null;
            EditionsSupportedItem.ValidationMessage = null;
            ServicesItem.ValidationMessage = null;
            // The registry section clears through its own method rather than a single property.
            RegistryKeysItem.ClearValidationMessages();
        }

        private bool SetAdditionalValidations(DuoDeviceHealthLibrary.Configuration.WindowsSecurityAgentConfig config)
        {
            var result = true;
            if (string.IsNullOrWhiteSpace(config.Windows.AppVersionLabel))
            {
                // The AppVersionLabel value is presented to the user as the Agent install name.
                AppVersionLabelItem.ValidationMessage = "The Agent install name field is required.";
                result = false;
            }
            // Only explicit false values count here, so an edition flag left unset never triggers
            // this error.
            if (config.Windows.DesktopSupported == false && config.Windows.ServerSupported == false)
            {
                EditionsSupportedItem.ValidationMessage = "At least one edition must be supported.";
                result = false;
            }

            var noSecurityCenterLabel = string.IsNullOrWhiteSpace(config.Windows.SecurityCenterLabel);
            var noServices = config.Windows.Services == null || config.Windows.Services.Count == 0;
            var noRegistryKeys = config.Windows.RegistryStatusIndicators == null || config.Windows.RegistryStatusIndicators.Count == 0;
            // An unset ServerSupported is treated as supported, which makes services mandatory
            // below.
            var serverSupported = config.Windows.ServerSupported ?? true;
            const string bothRequiredMessage = "At least one security center label or service is required.";
            const string servicesRequiredMessage = "At least one service is required for Windows Server.";

            // With no services, server support always fails on Services. Desktop-only fails on
            // both fields only if the label is also missing. For example, ServerSupported false,
            // label "X" and no services passes.
            if (noServices)
            {
                if (serverSupported)
                {
                    ServicesItem.ValidationMessage = servicesRequiredMessage;
                    result = false;
                }
                else
                {
                    if (noSecurityCenterLabel)
                    {
                        SecurityCenterLabelItem.ValidationMessage = bothRequiredMessage;
                        ServicesItem.ValidationMessage = bothRequiredMessage;
                        result = false;
                    }
                }
            }

            // This produces a warning banner only and does not change the result. It appears when
            // a label is set alongside services or registry keys.
            if (!noSecurityCenterLabel)
            {
                if (!noServices || !noRegistryKeys)
                {
                    _bannerService.ShowWarning("Detection note", "A matched Security center label will skip service and registry checks.", true, Configuration.Constants.Banner.DefaultBannerCloseTimeInMs);
                }
            }

            return result;
        }

        private bool SetModelValidationResults(DuoDeviceHealthLibrary.Configuration.WindowsSecurityAgentConfig config, List<ValidationResult> configResults)
        {
            var result = true;
            result &= SetValidationResult(configResults, nameof(config.PrettyName), m =>
            {
                // Swaps the property name in the error text for user-facing wording, e.g. "The
                // PrettyName field is required." becomes "The Agent pretty name field is
                // required."
                AgentNameItem.ValidationMessage = m.Replace(nameof(config.PrettyName), "Agent pretty name");
            });

            // Validate agent data (if any validation is required at this level)
            var windowsResults = GetValidationResult(configResults, nameof(config.Windows));
            // The Windows object is validated in detail only when the top-level results contain an
            // entry naming the Windows member.
            if (windowsResults != null)
            {
                var windowsObjectValid = ModelValidator.ModelValid(config.Windows, out var agentResults);
                // The overall validity of the Windows object counts even when none of its errors
                // maps to a field shown here.
                result &= windowsObjectValid;

                result &= SetValidationResult(agentResults, nameof(config.Windows.AppVersionLabel), m =>
                {
                    AppVersionLabelItem.ValidationMessage = m;
                });
                result &= SetValidationResult(agentResults, nameof(config.Windows.SecurityCenterLabel), m =>
                {
                    SecurityCenterLabelItem.ValidationMessage = m;
                });
                result &= SetRegistryValidationResults(agentResults);
            }
            return result;
        }

        private bool SetRegistryValidationResults(List<ValidationResult> windowsResults)
        {
            // When any registry-indicator error exists, the registry view model revalidates its
            // own entries and shows its own messages. Its result replaces the default true.
            var results = GetValidationResult(windowsResults, "RegistryStatusIndicators");
            var subValidationResult = true;
            if (results != null)
            {
                // Validate all registry entries; it doesn't matter if we don't see these messages here,
                // since there will only be one registry view model
                subValidationResult &= RegistryKeysItem.Validate();
            }
            return subValidationResult;
        }

        /// <summary>
        /// Shows only the first error found for the member, hides any others, and returns false
        /// when one exists.
        /// </summary>
        private bool SetValidationResult(List<ValidationResult> results, string memberName, Action<string> setValidationMessage)
        {
            var validationResult = GetValidationResult(results, memberName);
            if (validationResult != null)
            {
                setValidationMessage.Invoke(validationResult.ErrorMessage);
                return false;
            }
            return true;
        }

        private ValidationResult GetValidationResult(List<ValidationResult> results, string memberName)
        {
            // Matches on exact member-name strings; a result that names several members matches
            // any of them.
            return results.FirstOrDefault(r => r.MemberNames.Contains(memberName));
        }
    }
}
