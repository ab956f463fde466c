/*
 * Drives the store's reducers by dispatching actions and checks three rules. List edits replace
 * the list instead of changing it in place. Removal matches the exact instance named.
 * NewConfigAction clears the save path, the detected agents and the config. List references are
 * captured between dispatches so the assertions can prove that older lists stayed untouched.
 */
using AgentDetectionUtility.State;
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Health;
using Xunit;

namespace AgentDetectionUtility.Tests;

public class StoreTests
{
    [Fact]
    public void ListsAreReplacedAndNewConfigStartsOver()
    {
        var app = new TestApp();
        var store = app.Store;
        var service = new SecurityAgentServiceConfig { Name = "FabrikamSvc" };
        // Captured before any dispatch and expected to stay empty, which proves AddServiceAction
        // built a new list rather than adding to this one.
        var emptyServices = app.State.Config.Windows.Services;

        store.Dispatch(new AddServiceAction { Service = service });
        var addedServices = app.State.Config.Windows.Services;
        store.Dispatch(new RemoveServiceAction { Service = service });

        Assert.Empty(emptyServices);
        Assert.Same(service, Assert.Single(addedServices));
        Assert.Empty(app.State.Config.Windows.Services);

        // Two equal entries: removal takes the very entry named, not the first equal one.
        var first = new WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig();
        var second = new WindowsSecurityAgentConfig.RegistryStatusIndicatorConfig();
        store.Dispatch(new AddRegistryAction { Registry = first });
        var oneEntry = app.State.Config.Windows.RegistryStatusIndicators;
        store.Dispatch(new AddRegistryAction { Registry = second });
        store.Dispatch(new RemoveRegistryAction { Registry = second });

        Assert.Single(oneEntry);
        Assert.Same(first, Assert.Single(app.State.Config.Windows.RegistryStatusIndicators));
        // After the add and remove the content matches oneEntry again, but it must be a different
        // list instance.
        Assert.NotSame(oneEntry, app.State.Config.Windows.RegistryStatusIndicators);

        // NewConfigAction is expected to give the new config a different ApiLabel, so the current
        // one is kept for comparison.
        var apiLabel = app.State.Config.ApiLabel;
        store.Dispatch(new SetSaveFilePathAction { SaveFilePath = "agent.json" });
        store.Dispatch(new SetDetectedAgentsAction { Agents = [new SecurityAgent("Fabrikam", "2.1.0", true, null, null, null)] });
        store.Dispatch(new NewConfigAction());

        Assert.Null(app.State.SaveFilePath);
        Assert.Empty(app.State.DetectedAgents);
        Assert.Empty(app.State.Config.Windows.RegistryStatusIndicators);
        Assert.NotEqual(apiLabel, app.State.Config.ApiLabel);
    }
}
