/*
 * Runs the app's update flow against a live server. Each test writes an AppUpdate section to the
 * server's settings file and waits until the check endpoint serves it. It then drives the shared
 * update view model, the widget and its state manager, the download and install service, the
 * version service and the notification service, watching PropertyChanged and command events.
 * PhoneHost's version, handler and visible page are static and shared with the App collection, so
 * DisposeAsync resets them: version 1.0.0 build 1, a recording handler, the starting page, and
 * 1.0.0 build 1 published again.
 */
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text.Json;
using LordaVel;
using LordaVel.Infrastructure.Base;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.Pages;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Infrastructure.Base.Widgets.UpdateWidget;
using LordaVel.Infrastructure.Base.Widgets.UpdateWidget.Services;
using LordaVel.Infrastructure.Base.Widgets.UpdateWidget.State;
using LordaVel.Services;
using Maui.Stub;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

/// <summary>
/// The app's update (issue 11): checking from the update page and the widget, download and install, the history page,
/// the app's version and the update notification. The server publishes what a test writes to its settings file
/// appsettings.Production.json (read again when it changes); the phone has version 1.0.0 (build 1) unless a test says.
/// </summary>
[Collection("App")]
public class Update(Phone phone) : IAsyncLifetime
{
    /// <summary>
    /// Publish overwrites this file and DisposeAsync deletes it. Its AppUpdate section is what the
    /// check endpoint answers with.
    /// </summary>
    private static readonly string Settings = Path.Combine(AppContext.BaseDirectory, "appsettings.Production.json");
    /// <summary>
    /// Holds the page that was visible when this test instance was built. DisposeAsync navigates
    /// back until this page is showing again.
    /// </summary>
    private readonly Page? _start = PhoneHost.VisiblePage;
    /// <summary>
    /// Resolved from the app's container. Later tests assert that the visible AppUpdatePage is
    /// bound to this same instance, so the container must hand out one shared view model.
    /// </summary>
    private readonly AppUpdateViewModel _page = phone.App.Services.GetRequiredService<AppUpdateViewModel>();

    /// <summary>
    /// There is no setup to do, because the fields above get their values at construction.
    /// </summary>
    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync()
    {
        (PhoneHost.VersionName, PhoneHost.VersionCode) = ("1.0.0", 1);
        // Replaces any handler a test installed, such as the one that answers installs in
        // DownloadsInstallsAndCancels. The new handler queues each request and answers null.
        PhoneHost.Handler = request => { phone.Asked.Enqueue(request); return Task.FromResult<string?>(null); };
        // At most ten steps back, so a test that never returns to the starting page cannot hang
        // disposal.
        for (var i = 0; i < 10 && PhoneHost.VisiblePage != _start; i++) await NavigationService.Instance.NavigateBack();
        File.Delete(Settings);
        // Waits until the endpoint reports 1.0.0 build 1, the phone's own version, so the next
        // test starts with nothing to offer.
        await Published("1.0.0", 1);
    }

    /// <summary>
    /// Serializes {"AppUpdate":{"Version":…,"BuildNumber":…}} and adds File only when one is given.
    /// For example, Publish("2.0.0", 2) returns only after a check answers version 2.0.0 build 2.
    /// </summary>
    private async Task Publish(string version, int build, string? file = null)
    {
        var update = new Dictionary<string, object> { ["Version"] = version, ["BuildNumber"] = build };
        if (file != null) update["File"] = file;
        await File.WriteAllTextAsync(Settings, JsonSerializer.Serialize(new { AppUpdate = update }));
        await Published(version, build);
    }

    /// <summary>
    /// Polls the check endpoint as device test-update until both version and build match. A reply
    /// with null Data keeps the polling going.
    /// </summary>
    private Task Published(string version, int build) => Phone.Until(async () =>
        (await phone.Post<AppUpdateInfo>(Config.AppCheckEndpoint, null, "test-update")).Data is { } info
        && info.Version == version && info.BuildNumber == build);

    [Fact]
    public async Task ChecksFromThePageAndTheWidget()
    {
        await Publish("2.0.0", 2);
        // the page's check offers the newer version, tells the page's message and badge, and opens the update page
        var told = new List<string>();
        // Records "Name=value", reading the property's value by reflection when the event fires,
        // so the list holds each value the page announced in turn.
        PropertyChangedEventHandler tell = (_, e) => told.Add($"{e.PropertyName}={typeof(AppUpdateViewModel).GetProperty(e.PropertyName!)?.GetValue(_page)}");
        _page.PropertyChanged += tell;
        await _page.CheckForUpdatesAsync();
        Assert.Equal("2.0.0", _page.AvailableUpdate?.Version);
        Assert.Contains("UpdateNotificationMessage=⚠️ Доступно обновление: 2.0.0", told);
        Assert.Contains("ShowUpdateBadge=True", told);
        Assert.Same(_page, Assert.IsType<AppUpdatePage>(PhoneHost.VisiblePage).BindingContext);
        // the widget (as the page's view creates it) shows it, from its raw check and from its service's
        var widget = (UpdateWidgetViewModel)new UpdateWidget().BindingContext!;
        var state = phone.App.Services.GetRequiredService<UpdateStateManager>();
        // Waits for both sources: the widget's own visibility and the state manager fed by the
        // widget service.
        await Phone.Until(() => widget.IsVisible && state is { IsVisible: true, CurrentUpdateInfo.Version: "2.0.0" });
        Assert.StartsWith("Версия 2.0.0", widget.VersionInfo);

        // the same or an older version is not offered
        var service = phone.App.Services.GetRequiredService<IUpdateWidgetService>();
        // Covers an installed version equal to the offered one and a newer one; neither may be
        // offered.
        foreach (var installed in new[] { "2.0.0", "2.1.0" })
        {
            // Changes only the version name; VersionCode stays at 1.
            PhoneHost.VersionName = installed;
            told.Clear();
            await _page.CheckForUpdatesAsync();
            Assert.Null(_page.AvailableUpdate);
            Assert.Contains("UpdateNotificationMessage=Приложение актуально", told);
            Assert.Contains("ShowUpdateBadge=False", told);
            // Forces the state visible first, so the assertion below proves the service's check
            // hid it.
            state.IsVisible = true;
            await service.CheckForUpdatesAsync();
            Assert.False(state.IsVisible);
        }

        _page.PropertyChanged -= tell;

        // a malformed answer (build 0) is refused by the page and by the widget's validator
        PhoneHost.VersionName = "1.0.0";
        // A newer version with build 0 is treated as malformed.
        await Publish("3.0.0", 0);
        await _page.CheckForUpdatesAsync();
        Assert.Null(_page.AvailableUpdate);
        // Clearing the log ensures the "Invalid update" line can only come from the widget
        // service's check below.
        phone.Log.Clear();
        await service.CheckForUpdatesAsync();
        Assert.False(state.IsVisible);
        Assert.Contains(phone.Log, line => line.Contains("Invalid update"));
    }

    [Fact]
    public async Task DownloadsInstallsAndCancels()
    {
        // Uses 3,000,000 random bytes so the download reports intermediate progress and the byte
        // comparison would catch any truncation.
        var package = RandomNumberGenerator.GetBytes(3_000_000);
        var file = Path.GetTempFileName();
        await File.WriteAllBytesAsync(file, package);
        string? installed = null;
        // Stores the path passed in an install request's Message. It answers "Install" to installs
        // and "Да" to every other prompt.
        PhoneHost.Handler = request =>
        {
            phone.Asked.Enqueue(request);
            if (request.Kind == "install") installed = request.Message;
            return Task.FromResult<string?>(request.Kind == "install" ? "Install" : "Да");
        };
        var updates = phone.App.Services.GetRequiredService<AppUpdateService>();
        var progress = new List<int>();
        Action<int> record = progress.Add;
        // Stays subscribed for the whole test and is removed in finally, because the service
        // instance is shared.
        updates.DownloadProgressChanged += record;
        try
        {
            await Publish("2.0.0", 2, file);
            await _page.CheckForUpdatesAsync();
            // the download reports its progress up to 100, then tells the page it has ended and install is enabled,
            // then install hands the whole file to the phone
            var (ended, installable) = (false, false);
            // Both handlers are attached before Execute so that no event from the download is
            // missed.
            _page.PropertyChanged += Ended;
            _page.InstallUpdateCommand.CanExecuteChanged += Installable;
            _page.DownloadUpdateCommand.Execute(null);
            // Waits until the view model says downloaded, the IsDownloading flag has fallen back
            // to false, and install has become executable.
            await Phone.Until(() => _page.IsUpdateDownloaded && ended && installable);
            _page.PropertyChanged -= Ended;
            _page.InstallUpdateCommand.CanExecuteChanged -= Installable;
            Assert.Equal(100, progress[^1]);
            Assert.Contains(progress, p => p is > 0 and < 100);
            Assert.Equal(100, _page.DownloadProgress);
            _page.InstallUpdateCommand.Execute(null);
            await Phone.Until(() => installed != null);
            // The installer must receive the whole package, byte for byte.
            Assert.Equal(package, await File.ReadAllBytesAsync(installed!));

            // cancel (at the first progress) stops the next download
            progress.Clear();
            // Completed once IsUpdateDownloaded is announced after the cancel.
            var stopped = new TaskCompletionSource();
            _page.PropertyChanged += Stopped;
            // Added after record, so the first progress report is recorded and then cancels the
            // download.
            updates.DownloadProgressChanged += Cancel;
            _page.DownloadUpdateCommand.Execute(null);
            // The 30-second limit turns a download that never reports back into a failed test
            // instead of a hang.
            await stopped.Task.WaitAsync(TimeSpan.FromSeconds(30));
            _page.PropertyChanged -= Stopped;
            updates.DownloadProgressChanged -= Cancel;
            Assert.False(_page.IsUpdateDownloaded);
            Assert.DoesNotContain(100, progress);
            Assert.Contains(phone.Asked, request => request.Message == "Загрузка отменена");

            // the widget's update fails with the network: the error is shown and the update can be tried again
            var state = phone.App.Services.GetRequiredService<UpdateStateManager>();
            // Points the download at a free port with no listener, so the connection fails.
            state.SetUpdateAvailableState(new AppUpdateInfo { Version = "2.0.0", DownloadUrl = $"http://127.0.0.1:{Phone.FreePort()}/" });
            await phone.App.Services.GetRequiredService<UpdateProcessService>().ExecuteUpdateAsync();
            // After the failure the state shows an error and still allows another try.
            Assert.True(state is { IsErrorState: true, CanUpdate: true });

            // The |= keeps the flag set once IsDownloading has been announced as false, even if
            // later events follow.
            void Ended(object? sender, PropertyChangedEventArgs e) =>
                ended |= e.PropertyName == nameof(AppUpdateViewModel.IsDownloading) && !_page.IsDownloading;
            void Installable(object? sender, EventArgs e) => installable |= _page.InstallUpdateCommand.CanExecute(null);
            void Stopped(object? sender, PropertyChangedEventArgs e)
            {
                // TrySetResult because the property may be announced more than once.
                if (e.PropertyName == nameof(AppUpdateViewModel.IsUpdateDownloaded)) stopped.TrySetResult();
            }
            void Cancel(int percent)
            {
                // Cancel must be enabled while a download is reporting progress.
                Assert.True(_page.CancelDownloadCommand.CanExecute(null));
                _page.CancelDownloadCommand.Execute(null);
            }
        }
        finally
        {
            updates.DownloadProgressChanged -= record;
            File.Delete(file);
            // The installed copy exists only if the install step ran.
            if (installed != null) File.Delete(installed);
        }
    }

    [Fact]
    public async Task HistoryPageShowsItsRows()
    {
        // Opens the update page by route name with no parameters.
        await NavigationService.Instance.NavigateTo("AppUpdatePage", new Dictionary<string, object>());
        Assert.Same(_page, Assert.IsType<AppUpdatePage>(PhoneHost.VisiblePage).BindingContext);
        _page.NavigateToUpdateHistory.Execute(null);
        // Waits for the history page to appear and for all three rows to load.
        await Phone.Until(() => PhoneHost.VisiblePage is UpdateHistoryPage page && page.BindingContext == _page && _page.UpdateHistory.Count == 3);
        var rows = _page.UpdateHistory;
        // Rows come newest first.
        Assert.Equal(["1.2.3", "1.2.2", "1.2.1"], rows.Select(row => row.Version));
        Assert.All(rows, row => Assert.True(row.Success && row.InstallDate < DateTime.Now.AddDays(-6)));
    }

    [Fact]
    public void VersionAndWasTheAppUpdated()
    {
        var versions = Assert.IsType<AndroidVersionService>(phone.App.Services.GetRequiredService<IVersionService>());
        // Discards any change left pending by earlier tests, so the next check starts from a known
        // baseline.
        versions.WasAppUpdated();
        Assert.Equal(("1.0.0", "1"), (versions.GetCurrentVersion(true), versions.GetCurrentBuildNumber(true)));
        // No change has happened since the previous call.
        Assert.False(versions.WasAppUpdated());

        // the phone installs 2.0.0: reading the version and refreshing do not hide the change, which is seen once
        (PhoneHost.VersionName, PhoneHost.VersionCode) = ("2.0.0", 2);
        Assert.Equal(("2.0.0", "2"), (versions.GetCurrentVersion(true), versions.GetCurrentBuildNumber(true)));
        // Even after a forced refresh, the switch to 2.0.0 is still reported as an update.
        versions.ForceRefreshVersionInfo();
        // Reported once; the second call finds nothing new.
        Assert.True(versions.WasAppUpdated());
        Assert.False(versions.WasAppUpdated());
        (PhoneHost.VersionName, PhoneHost.VersionCode) = ("1.0.0", 1);
        // Consumes the return to 1.0.0, so it is not reported as an update to the next test.
        versions.WasAppUpdated();
    }

    [Fact]
    public async Task NotifiesOfANewerVersion()
    {
        await Publish("2.0.0", 2);
        // Clearing Asked ensures only this check's requests are matched below.
        phone.Asked.Clear();
        await phone.App.Services.GetRequiredService<UpdateNotificationService>().CheckForUpdatesAndNotifyAsync();
        // The notification arrives through PhoneHost's handler as a "notification" request. The
        // test polls because it may be posted after the call returns.
        await Phone.Until(() => phone.Asked.Any(request =>
            request is { Kind: "notification", Title: "📱 App Update Available", Message: "Version 2.0.0 is available! Tap to update." }));
    }
}
