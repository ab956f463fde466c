/*
 * Tests for the agent definition form, run through AgentFormViewModel's items and commands. Each
 * test checks both the shared state's Config and what the items show. Changes flow both ways:
 * typing into an item updates _app.State.Config, and dispatching an action through _app.Store
 * refills the items. Validate returns the overall result and leaves a message on each failing
 * item; for a label with services it also puts a banner in the state. xUnit builds a new instance,
 * and so a new TestApp, for every test, so no state carries over between tests.
 */
using AgentDetectionUtility.Models;
using AgentDetectionUtility.State;
using AgentDetectionUtility.ViewModels.Components;
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Extensions;
using Xunit;

namespace AgentDetectionUtility.Tests;

public class AgentFormTests
{
    private readonly TestApp _app = new();
    private readonly AgentFormViewModel _form;

    public AgentFormTests()
    {
        _form = _app.Get<AgentFormViewModel>();
    }

    /// <summary>
    /// Fills the smallest definition that passes Validate with the edition boxes as they start: a
    /// pretty name, an install name and one service. The service is needed because the server
    /// edition requires one, as the empty-definition test shows.
    /// </summary>
    private void FillValidDefinition()
    {
        _form.AgentNameItem.Text = "Fabrikam";
        _form.AppVersionLabelItem.Text = "Fabrikam Agent";
        _form.ServicesItem.AddServiceCommand.Execute("FabrikamSvc");
    }

    [Fact]
    public void FieldsReachTheStateAndALoadedConfigReachesTheFields()
    {
        _form.AgentNameItem.Text = "Fabrikam";
        _form.AppVersionLabelItem.Text = "Fabrikam Agent";
        _form.SecurityCenterLabelItem.Text = "Fabrikam Antivirus";
        // Only the server box is touched. The assertion below shows that the untouched desktop
        // setting stays null in the config, while the cleared server box stores false.
        _form.EditionsSupportedItem.ServerSupportedItem.IsChecked = false;

        var windows = _app.State.Config.Windows;
        Assert.Equal("Fabrikam", _app.State.Config.PrettyName);
        Assert.Equal(("Fabrikam Agent", "Fabrikam Antivirus", (bool?)null, (bool?)false),
                     (windows.AppVersionLabel, windows.SecurityCenterLabel, windows.DesktopSupported, windows.ServerSupported));

        // Kept in a variable so the loaded row can be compared field by field with what was
        // dispatched.
        var registry = new WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig { Key = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Contoso", Subkey = "On", ExpectedValue = "1" };
        // Loading a saved config replaces the state's config. The form items must follow it,
        // including the service list and the registry rows.
        _app.Store.Dispatch(new LoadSavedConfigAction
        {
            SaveFilePath = "contoso.json",
            Config = new WindowsSecurityAgentConfig
            {
                PrettyName = "Contoso",
                Windows = new WindowsSecurityAgentConfig.OsConfig
                {
                    AppVersionLabel = "Contoso Protection",
                    SecurityCenterLabel = "Contoso Antivirus",
                    DesktopSupported = false,
                    ServerSupported = true,
                    Services = [new SecurityAgentServiceConfig { Name = "ContosoSvc" }],
                    RegistryStatusIndicators = [registry]
                }
            }
        });

        Assert.Equal(("Contoso", "Contoso Protection", "Contoso Antivirus"),
                     (_form.AgentNameItem.Text, _form.AppVersionLabelItem.Text, _form.SecurityCenterLabelItem.Text));
        Assert.False(_form.EditionsSupportedItem.DesktopSupportedItem.IsChecked);
        Assert.True(_form.EditionsSupportedItem.ServerSupportedItem.IsChecked);
        Assert.Equal("ContosoSvc", Assert.Single(_form.ServicesItem.ServiceItems).Data.Name);
        var row = Assert.Single(_form.RegistryKeysItem.RegistryItems);
        Assert.Equal((registry.Key, registry.Subkey, registry.ExpectedValue), (row.Key, row.Subkey, row.ExpectedValue));
    }

    [Fact]
    public void SecurityCenterLabelSuggestsTheHostProductsOnlyWhileDesktopIsSupported()
    {
        // With desktop support as it starts, the label field offers the host's Security Center
        // product names. GetSuggestions is nullable, hence the ! before each call.
        Assert.Equal(["Contoso Antivirus"], _form.SecurityCenterLabelItem.GetSuggestions!());

        _form.EditionsSupportedItem.DesktopSupportedItem.IsChecked = false;

        Assert.False(_form.SecurityCenterLabelItem.IsComponentEnabled);
        Assert.Empty(_form.SecurityCenterLabelItem.GetSuggestions!());
    }

    [Fact]
    public void AServiceIsSuggestedAddedAndRemoved()
    {
        var services = _form.ServicesItem;
        // Suggestions come back as IServiceController objects, so they are cast and projected to
        // ServiceName to compare the names in this exact order.
        Assert.Equal(["FabrikamSvc", "ContosoSvc"], services.GetSuggestions!().Cast<IServiceController>().Select(s => s.ServiceName));

        // The name is passed with spaces around it and stored as FabrikamSvc, so the add command
        // trims its argument.
        services.AddServiceCommand.Execute(" FabrikamSvc ");
        Assert.Equal("FabrikamSvc", Assert.Single(_app.State.Config.Windows.Services).Name);

        // Removing through the row must drop the service from both the config and the visible
        // list.
        Assert.Single(services.ServiceItems).RemoveItem();
        Assert.Empty(_app.State.Config.Windows.Services);
        Assert.Empty(services.ServiceItems);
    }

    [Fact]
    public void ARegistryRowIsAddedEditedAndRemoved()
    {
        var registry = _form.RegistryKeysItem;
        // The command adds one empty row. Each property set on the row below is written into the
        // matching indicator in the config.
        registry.AddRegistryKeyCommand.Execute(null);
        var row = Assert.Single(registry.RegistryItems);

        row.Key = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Fabrikam";
        row.Subkey = "State";
        row.ExpectedValue = "1";

        // Records compare by value, so a new instance with the same three strings equals the
        // stored indicator.
        Assert.Equal(new WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig { Key = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Fabrikam", Subkey = "State", ExpectedValue = "1" },
                     Assert.Single(_app.State.Config.Windows.RegistryStatusIndicators));

        row.RemoveItemCommand.Execute(null);
        Assert.Empty(_app.State.Config.Windows.RegistryStatusIndicators);
        Assert.Empty(registry.RegistryItems);
    }

    [Fact]
    public void AnEmptyDefinitionFailsWithAMessageOnEachRequiredField()
    {
        // Nothing is filled in, so every required field fails at once. The services message names
        // Windows Server because server support counts as on while its box is untouched.
        Assert.False(_form.Validate());

        Assert.Equal("The Agent pretty name field is required.", _form.AgentNameItem.ValidationMessage);
        Assert.Equal("The Agent install name field is required.", _form.AppVersionLabelItem.ValidationMessage);
        Assert.Equal("At least one service is required for Windows Server.", _form.ServicesItem.ValidationMessage);
    }

    [Fact]
    public void EditionAndLabelOrServiceRules()
    {
        FillValidDefinition();
        Assert.True(_form.Validate());
        Assert.Null(_form.ServicesItem.ValidationMessage);

        // Clearing both editions fails even though the name, install name and service are all
        // valid.
        _form.EditionsSupportedItem.DesktopSupportedItem.IsChecked = false;
        _form.EditionsSupportedItem.ServerSupportedItem.IsChecked = false;
        Assert.False(_form.Validate());
        Assert.Equal("At least one edition must be supported.", _form.EditionsSupportedItem.ValidationMessage);

        // Desktop only: a label or a service is enough, and neither fails both fields.
        _form.EditionsSupportedItem.DesktopSupportedItem.IsChecked = true;
        // With desktop only, no label and the one service removed, both fields carry the same
        // message, since either one would satisfy the rule.
        Assert.Single(_form.ServicesItem.ServiceItems).RemoveItem();
        Assert.False(_form.Validate());
        Assert.Equal("At least one security center label or service is required.", _form.SecurityCenterLabelItem.ValidationMessage);
        Assert.Equal("At least one security center label or service is required.", _form.ServicesItem.ValidationMessage);

        // A label alone now passes, and the service field's message is cleared again.
        _form.SecurityCenterLabelItem.Text = "Fabrikam Antivirus";
        Assert.True(_form.Validate());
        Assert.Null(_form.ServicesItem.ValidationMessage);
    }

    [Fact]
    public void ALabelWithServicesWarnsThatTheLabelSkipsTheOtherChecks()
    {
        FillValidDefinition();
        // With a label plus a service, Validate still passes, but the state gets a visible warning
        // banner.
        _form.SecurityCenterLabelItem.Text = "Fabrikam Antivirus";

        Assert.True(_form.Validate());
        Assert.Equal((BannerSeverity.Warn, true), (_app.State.Banner!.Severity, _app.State.Banner.IsVisible));
    }

    [Fact]
    public void AnInvalidRegistryRowGetsItsOwnMessages()
    {
        FillValidDefinition();
        // Only the row's key is set. The key passes, while the other two fields fail with the
        // default DataAnnotations required wording, which uses the property names Subkey and
        // ExpectedValue.
        _form.RegistryKeysItem.AddRegistryKeyCommand.Execute(null);
        var row = _form.RegistryKeysItem.RegistryItems[0];
        row.Key = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Fabrikam";

        Assert.False(_form.Validate());
        Assert.Null(row.KeyValidationMessage);
        Assert.Equal("The Subkey field is required.", row.SubkeyValidationMessage);
        Assert.Equal("The ExpectedValue field is required.", row.ExpectedValueValidationMessage);

        // Filling both fields makes the whole form valid and clears the row's messages.
        row.Subkey = "State";
        row.ExpectedValue = "1";
        Assert.True(_form.Validate());
        Assert.Null(row.SubkeyValidationMessage);
    }
}
