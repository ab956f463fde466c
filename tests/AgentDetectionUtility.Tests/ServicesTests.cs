/*
 * Exercises the update check and the banner service through a fresh TestApp per test, scripting
 * the update feed by setting the fake HTTP client's Response before each call. Update results are
 * read both from the service itself and from the banner that the main window view model leaves in
 * store state. The banner test relies on real timers, so its waits are far longer than the dismiss
 * delays.
 */
using AgentDetectionUtility.Models;
using AgentDetectionUtility.Services;
using AgentDetectionUtility.ViewModels;
using Xunit;

namespace AgentDetectionUtility.Tests;

public class ServicesTests
{
    /// <summary>
    /// xUnit creates a new instance of the class for each fact, so every test gets its own
    /// container, store and fake feed.
    /// </summary>
    private readonly TestApp _app = new();

    [Fact]
    public async Task ANewerReleaseShowsABannerThatLinksItsDownload()
    {
        _app.Http.Response = """{ "version": "99.0.0", "url": "https://downloads.example/agent-detection-99.msi" }""";

        await _app.Get<MainWindowViewModel>().CheckForUpdateAsync();

        var banner = _app.State.Banner!;
        Assert.Equal((BannerSeverity.Info, true), (banner.Severity, banner.IsVisible));
        Assert.Contains("[Download](https://downloads.example/agent-detection-99.msi)", banner.Body);
    }

    [Fact]
    public async Task AnOlderOrEqualReleaseOrAFailedFeedIsNoUpdate()
    {
        var updates = _app.Get<IUpdateAvailableService>();
        // The test assembly's own version of the service assembly, so the feed below advertises
        // exactly the running release, which is the equal case.
        var running = typeof(UpdateAvailableService).Assembly.GetName().Version!;

        _app.Http.Response = $$"""{ "version": "{{running}}", "url": "https://downloads.example/a.msi" }""";
        Assert.False((await updates.CheckForUpdateAsync()).IsUpdateAvailable);

        _app.Http.Response = "not json";
        Assert.NotNull((await updates.CheckForUpdateAsync()).ErrorMessage);

        // A null Response makes the fake throw HttpRequestException("unreachable"), and that
        // message is expected back as ErrorMessage on the result.
        _app.Http.Response = null;
        var failed = await updates.CheckForUpdateAsync();
        Assert.Equal((false, "unreachable"), (failed.IsUpdateAvailable, failed.ErrorMessage));

        await _app.Get<MainWindowViewModel>().CheckForUpdateAsync();
        Assert.False(_app.State.Banner!.IsVisible);
    }

    [Fact]
    public async Task ABannerHidesAfterItsDelayUnlessANewerOneReplacedIt()
    {
        var banners = _app.Get<IBannerService>();

        banners.ShowSuccess("Saved", dismissDelayInMs: 50);
        // 500 ms leaves a wide margin over the 50 ms delay for the dismissal timer to fire.
        await Task.Delay(500);
        Assert.False(_app.State.Banner!.IsVisible);

        banners.ShowInfo("First", dismissDelayInMs: 50);
        // Shown before the first banner's 50 ms delay runs out, so the first banner's dismissal
        // must not hide this newer one.
        banners.ShowWarning("Second", dismissDelayInMs: 60_000);
        await Task.Delay(500);
        Assert.Equal(("Second", true), (_app.State.Banner!.Title, _app.State.Banner.IsVisible));
    }
}
