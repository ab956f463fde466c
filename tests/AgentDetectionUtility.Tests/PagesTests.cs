/*
 * Tests for the Home page's flows: filling the agent form, running detection, saving and opening
 * definition files, loading a verified definition, and showing the banner. HomeViewModel is taken
 * from the TestApp. Its Dialog supplies the save and open paths a user would pick, its Navigation
 * records page moves, and its State exposes the shared config, detected agents, save path and
 * banner. Detection and the file commands report problems through the banner, so most tests check
 * its title, severity or visibility along with the results.
 */
using AgentDetectionUtility.Models;
using AgentDetectionUtility.State;
using AgentDetectionUtility.ViewModels;
using AgentDetectionUtility.ViewModels.Pages;
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Utilities.Services;
using Xunit;

namespace AgentDetectionUtility.Tests;

public class PagesTests
{
    private readonly TestApp _app = new();
    private readonly HomeViewModel _home;

    public PagesTests()
    {
        _home = _app.Get<HomeViewModel>();
    }

    /// <summary>
    /// Fills a valid definition with the given name and service, plus a fixed install name. The
    /// optional label is written as given, so null leaves that field empty.
    /// </summary>
    private void Fill(string name, string service, string? label = null)
    {
        var form = _home.AgentForm;
        form.AgentNameItem.Text = name;
        form.AppVersionLabelItem.Text = "Fabrikam Agent";
        form.SecurityCenterLabelItem.Text = label;
        form.ServicesItem.AddServiceCommand.Execute(service);
    }

    private void AddRegistry(string expectedValue)
    {
        _home.AgentForm.RegistryKeysItem.AddRegistryKeyCommand.Execute(null);
        // [^1] takes the row just added, so repeated calls each fill a new row with the same key
        // and subkey.
        var row = _home.AgentForm.RegistryKeysItem.RegistryItems[^1];
        (row.Key, row.Subkey, row.ExpectedValue) = ("HKEY_LOCAL_MACHINE\\SOFTWARE\\Fabrikam", "State", expectedValue);
    }

    [Fact]
    public void DetectFindsTheAgentOfAMatchingDefinition()
    {
        Fill("Fabrikam", "FabrikamSvc");
        AddRegistry("1");

        // With the registry value 1 matching, detection finds the one agent at version 2.1.0 and
        // active, and no banner stays shown.
        _home.DetectCommand.Execute(null);

        var agent = Assert.Single(_home.SecurityScannerResults.AgentItems);
        Assert.Equal(("Fabrikam", "2.1.0", true), (agent.PrettyName, agent.Version, agent.IsActive));
        Assert.False(_app.State.Banner!.IsVisible);
    }

    [Fact]
    public void DetectKeepsTheDetectionNoteOfALabelWithServices()
    {
        // A label with a service passes validation with a warning, and detection must keep that
        // note visible after the agent is found.
        Fill("Contoso", "ContosoSvc", "Contoso Antivirus");

        _home.DetectCommand.Execute(null);

        Assert.Single(_app.State.DetectedAgents);
        Assert.Equal(("Detection note", true), (_app.State.Banner!.Title, _app.State.Banner.IsVisible));
    }

    [Fact]
    public void DetectFindsNoneForADefinitionThatDoesNotMatch()
    {
        // No part of this definition matches, so detection finds nothing and warns.
        Fill("Northwind", "NorthwindSvc");

        _home.DetectCommand.Execute(null);

        Assert.Empty(_home.SecurityScannerResults.AgentItems);
        Assert.Equal(BannerSeverity.Warn, _app.State.Banner!.Severity);
    }

    [Fact]
    public void AnInvalidDefinitionIsNotScanned()
    {
        // Nothing is filled in, so Validate fails and detection stops with an error banner before
        // any scan.
        _home.DetectCommand.Execute(null);

        Assert.Empty(_home.SecurityScannerResults.AgentItems);
        Assert.Equal(("Unable to detect", BannerSeverity.Error), (_app.State.Banner!.Title, _app.State.Banner.Severity));
    }

    [Fact]
    public async Task SaveThenOpenRoundTripsAndSaveAgainKeepsTheFile()
    {
        // GetTempFileName creates an empty file, and its path is what the save dialog will return.
        var path = Path.GetTempFileName();
        _app.Dialog.SavePath = path;
        Fill("Fabrikam", "FabrikamSvc");
        AddRegistry("1");
        // Detecting first is what makes the saved file carry the found version, checked below in
        // the indented form the serializer writes.
        _home.DetectCommand.Execute(null);
        var serialize = _app.Get<ISerializeService>();
        // A snapshot of the config as JSON. The lists inside the records compare by reference, so
        // the round trip is checked on serialized text rather than on record equality.
        var saved = serialize.Serialize(_app.State.Config);

        await _home.SaveCommand.ExecuteAsync(null);
        // The second save reuses the path from the first, so only one dialog is counted.
        await _home.SaveCommand.ExecuteAsync(null);

        Assert.Equal(path, _home.SaveFilePath);
        Assert.Equal(1, _app.Dialog.SaveDialogsShown);
        Assert.False(_app.State.Banner!.IsVisible);
        Assert.Contains("\"Version\": \"2.1.0\"", File.ReadAllText(path));

        // New clears the path and the form, so the open below has to restore everything from the
        // file.
        _home.AgentLoadPanel.NewCommand.Execute(null);
        Assert.Null(_home.SaveFilePath);
        Assert.Null(_home.AgentForm.AgentNameItem.Text);
        Assert.Empty(_home.AgentForm.RegistryKeysItem.RegistryItems);

        _app.Dialog.OpenPath = path;
        await _home.AgentLoadPanel.OpenCommand.ExecuteAsync(null);

        Assert.Equal(saved, serialize.Serialize(_app.State.Config));
        Assert.Equal(path, _home.SaveFilePath);
        Assert.Equal("Fabrikam", _home.AgentForm.AgentNameItem.Text);
    }

    [Fact]
    public async Task AFileThatIsNotADefinitionGivesAnErrorAndACancelledDialogNothing()
    {
        var path = Path.GetTempFileName();
        // The file holds valid JSON, yet opening it must fail with an error banner and leave no
        // save path.
        File.WriteAllText(path, "{ \"Name\": \"not a definition\" }");
        _app.Dialog.OpenPath = path;

        await _home.AgentLoadPanel.OpenCommand.ExecuteAsync(null);

        Assert.Equal(BannerSeverity.Error, _app.State.Banner!.Severity);
        Assert.Null(_app.State.SaveFilePath);

        // A null open path acts as a cancelled dialog. With no save path set either, neither open
        // nor save sets a file path.
        _app.Dialog.OpenPath = null;
        await _home.AgentLoadPanel.OpenCommand.ExecuteAsync(null);
        await _home.SaveCommand.ExecuteAsync(null);
        Assert.Null(_app.State.SaveFilePath);
    }

    [Fact]
    public void AVerifiedDefinitionLoadsIntoTheFormAndGoesBack()
    {
        // A path is set first so the test can see that loading a verified definition clears it.
        _app.Store.Dispatch(new SetSaveFilePathAction { SaveFilePath = "other.json" });
        _home.AgentLoadPanel.ShowVerifiedAgentsCommand.Execute(null);
        var verified = _app.Get<LoadVerifiedAgentViewModel>();
        // The test picks this definition by ApiLabel; the assertions below expect it to hold
        // exactly one service and one registry indicator.
        var definition = verified.Definitions.First(d => d.ApiLabel == "crowdstrike-falcon");

        verified.LoadDefinitionCommand.Execute(definition);

        // Showing the list navigates to the verified page, and loading a definition navigates
        // back, in that order.
        Assert.Equal(["LoadVerifiedAgentViewModel", "Back"], _app.Navigation.Calls);
        Assert.Equal(verified.Definitions.Select(d => d.PrettyName).Order(), verified.Definitions.Select(d => d.PrettyName));
        Assert.Null(_home.SaveFilePath);
        var form = _home.AgentForm;
        Assert.Equal((definition.PrettyName, definition.AppVersionLabel, definition.SecurityCenterLabel),
                     (form.AgentNameItem.Text, form.AppVersionLabelItem.Text, form.SecurityCenterLabelItem.Text));
        Assert.Equal("CSFalconService", Assert.Single(form.ServicesItem.ServiceItems).Data.Name);
        // The definition keeps the hive in Root, apart from Key, so the row must show the two
        // joined again into one path.
        Assert.Equal("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\CSAgent\\Sim",
                     Assert.Single(form.RegistryKeysItem.RegistryItems).Key);
        // The loaded definition must also pass the form's own rules.
        Assert.True(form.Validate());
    }

    [Fact]
    public void TheBannerShowsAndIsDismissed()
    {
        var banner = _app.Get<BannerViewModel>();

        // The third argument is passed as false. The banner view model mirrors the title, body and
        // severity and becomes visible.
        _app.Get<Services.IBannerService>().ShowError("Failed", "Details", false);
        Assert.Equal(("Failed", "Details", BannerSeverity.Error, true), (banner.Title, banner.Body, banner.Severity, banner.IsVisible));

        banner.DismissCommand.Execute(null);
        Assert.False(banner.IsVisible);
    }
}
