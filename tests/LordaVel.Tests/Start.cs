using System.Runtime.CompilerServices;
using Beauty;
using LordaVel;
using LordaVel.Infrastructure.Base;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.Pages.ClientMasterDetails;
using LordaVel.Infrastructure.Base.Pages.Home;
using LordaVel.Infrastructure.Base.Pages.Profile;
using LordaVel.Infrastructure.Base.Pages.Registration;
using LordaVel.Services;
using Maui.Stub;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

/// <summary>The app's start, opening a page, and a call to the server (issue 5's jobs).</summary>
[Collection("App")]
public class Start(Phone phone)
{
    /// <summary>
    /// Needs the running app from the shared "App" collection. Builds a second service list only to
    /// learn which types MauiProgram registers.
    /// </summary>
    [Fact]
    public void AppStarts()
    {
        // every service MauiProgram registers resolves
        var registered = MauiApp.CreateBuilder().RegisterPushServices().RegisterAppServices().Services
            .Where(service => !service.ServiceType.ContainsGenericParameters);
        Assert.All(registered, service => Assert.NotNull(phone.App.Services.GetService(service.ServiceType)));
        // ServiceLocator must return the very instance the container holds, not a second
        // ApiClientService.
        Assert.Same(phone.App.Services.GetService<ApiClientService>(), ServiceLocator.GetService<ApiClientService>());
        // the first page, with its view model
        Assert.IsType<HomePageViewModel>(Assert.IsType<HomePage>(phone.FirstPage).BindingContext);
        // the global exception handler takes an exception that nothing observed
        LeaveFaultedTask();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Assert.Contains(phone.Log, line => line.Contains("Global Exception Handler") && line.Contains("nobody awaited this"));
    }

    /// <summary>
    /// Without inlining, the task lives only in a frame that has already returned, so nothing keeps
    /// it reachable when the collector runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void LeaveFaultedTask()
    {
        // The task is waited on but never awaited. Awaiting it would observe the exception, and
        // the handler would then never see it.
        var task = Task.Run(() => throw new InvalidOperationException("nobody awaited this"));
        SpinWait.SpinUntil(() => task.IsCompleted);
    }

    [Fact]
    public async Task OpensPageByNameWithItsParameters()
    {
        // A real master is created on the server so the details page has an id it can load.
        var master = (await phone.Post<Mobile_User_Create_Result>("/api/user/create", new Mobile_User_Create_Model
        {
            Name = "Мария", Surname = "Петрова", Male = false, PhoneNumber = "89990000001", TimeZone = TimeSpan.FromHours(3)
        }, "test-master")).Data!.UserId!.Value;
        // Remembered so going back can be checked against it.
        var before = PhoneHost.VisiblePage;

        Assert.True(await NavigationService.Instance.NavigateTo("ClientMasterDetailsPage",
            new Dictionary<string, object> { ["MasterId"] = master, ["MasterName"] = "Мастер" }));
        var viewModel = Assert.IsType<ClientMasterDetailsViewModel>(Assert.IsType<ClientMasterDetailsPage>(PhoneHost.VisiblePage).BindingContext);
        // on appearing it loads the master whose id came with the parameters
        await Phone.Until(() => viewModel.MasterName == "Мария Петрова");

        Assert.True(await NavigationService.Instance.NavigateBack());
        Assert.Same(before, PhoneHost.VisiblePage);

        // a modal page, though the shell has a route to it, is shown over the page and closes back to it
        Assert.True(await NavigationService.Instance.NavigateTo("ProfilePage", [], PageNavigationMode.Modal));
        Assert.IsType<ProfilePage>(PhoneHost.VisiblePage);
        // Closed without animation, so the page underneath is visible at once.
        await Shell.Current!.Navigation.PopModalAsync(false);
        Assert.Same(before, PhoneHost.VisiblePage);
    }

    [Fact]
    public async Task RegistersThroughTheServerWithTheDeviceHeader()
    {
        var registration = Assert.IsType<RegistrationViewModel>(Assert.IsType<RegistrationPage>(PhoneHost.VisiblePage).BindingContext);
        registration.Name = "Анна";
        registration.Surname = "Иванова";
        registration.PhoneNumber = "89990000002";
        registration.SaveCommand.Execute(null);

        // the reply's UserId and DeviceId take the app home, and the server knows this phone now
        await Phone.Until(() => PhoneHost.VisiblePage is HomePage);
        var check = await phone.Post<Mobile_Device_Exists_Result>("/api/device/check", null, PhoneHost.AndroidId);
        Assert.True(check.Data!.UserBind);
    }

    [Fact]
    public async Task ServerDownRetriesThenLeavesThePage()
    {
        var page = PhoneHost.VisiblePage;
        phone.Log.Clear();
        // Nothing listens on this free port, so every call to the server fails to connect.
        Config.CurrentBaseUrl = $"http://127.0.0.1:{Phone.FreePort()}";
        try
        {
            await NavigationService.Instance.NavigateTo("ClientMasterDetailsPage",
                new Dictionary<string, object> { ["MasterId"] = Guid.NewGuid(), ["MasterName"] = "Мастер" });
            var viewModel = (ClientMasterDetailsViewModel)PhoneHost.VisiblePage!.BindingContext!;
            // three tries (1 s, then 2 s apart), then the page stays as it was
            await Phone.Until(() => phone.Log.Count(l => l.Contains("[API RETRY] ClientMasterDetailsViewModel")) == 2
                                    && phone.Log.Count(l => l.Contains("[CONNECTION] /api/master/read/4/service")) == 3
                                    && !viewModel.IsLoading);
            // No load succeeded, so the name passed in the parameters still shows.
            Assert.Equal("Мастер", viewModel.MasterName);
        }
        finally
        {
            // Restored even when an assertion throws; otherwise later tests in the collection
            // would call the dead port.
            Config.CurrentBaseUrl = phone.Http.BaseAddress!.ToString().TrimEnd('/');
        }
        await NavigationService.Instance.NavigateBack();
        Assert.Same(page, PhoneHost.VisiblePage);
    }
}
