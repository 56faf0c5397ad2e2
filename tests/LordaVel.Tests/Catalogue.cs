/*
 * Drives the app's view models through the master's catalogue screens against the server, the way
 * a person would. MasterApp does three things: it makes the test phone's user a master, routes
 * every dialog to a handler that records the request and replies with Answer when that button is
 * offered, and on dispose walks back to the starting page. Waiting combines Phone.Until polling
 * with Loads, a trace listener that counts, per view model type name, work started minus work
 * finished in the app's log lines. Each test reaches a list from Profile, then adds, edits and
 * deletes through commands, waiting after each step until the same list instance is shown again
 * with the expected data.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Beauty;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.Pages.MasterCategoryAdd;
using LordaVel.Infrastructure.Base.Pages.MasterCategoryEdit;
using LordaVel.Infrastructure.Base.Pages.MasterCategoryList;
using LordaVel.Infrastructure.Base.Pages.MasterGroupAdd;
using LordaVel.Infrastructure.Base.Pages.MasterGroupEdit;
using LordaVel.Infrastructure.Base.Pages.MasterGroupList;
using LordaVel.Infrastructure.Base.Pages.MasterServiceAdd;
using LordaVel.Infrastructure.Base.Pages.MasterServiceEdit;
using LordaVel.Infrastructure.Base.Pages.MasterServiceList;
using LordaVel.Infrastructure.Base.Pages.Profile;
using LordaVel.Infrastructure.Base.ViewModels;
using Maui.Stub;
using Microsoft.Maui.Controls;

/// <summary>
/// The app's own phone as a master, from Profile on: what it shows (the page's view model), what the person answers
/// (Answer: the button chosen in the next questions, null = cancel) and, on Dispose, back to the page it started on.
/// </summary>
sealed class MasterApp(Phone phone, Page? start) : IAsyncDisposable
{
    /// <summary>
    /// The listener is added when MasterApp is first touched, so log lines written before that are
    /// never counted.
    /// </summary>
    static MasterApp() => Trace.Listeners.Add(Loads.UnderWay);

    /// <summary>
    /// Button text to reply with: the handler returns it only when the dialog offers that button,
    /// otherwise null. Tests set it before running a command that asks.
    /// </summary>
    public string? Answer;
    /// <summary>
    /// Also serves as the device code sent with every post and looked up in the server's devices
    /// table.
    /// </summary>
    public string Device => PhoneHost.AndroidId;

    /// <summary>Registers the app's phone when the server does not know it and makes its user a master.</summary>
    public static async Task<MasterApp> Open(Phone phone)
    {
        var app = new MasterApp(phone, PhoneHost.VisiblePage);
        // The handler closes over app, so a later change to Answer applies to the next dialog;
        // every request is also queued in phone.Asked for tests to inspect.
        PhoneHost.Handler = request => { phone.Asked.Enqueue(request); return Task.FromResult(request.Buttons.Contains(app.Answer) ? app.Answer : null); };
        // A device already bound to a user skips creation, so repeated runs reuse that user; a
        // missing Data counts as unbound.
        if ((await phone.Post<Mobile_Device_Exists_Result>("/api/device/check", null, app.Device)).Data?.UserBind != true)
            await app.Post<Mobile_User_Create_Result>("/api/user/create", new Mobile_User_Create_Model
            {
                Name = "Ольга", Surname = "Мастерова", PhoneNumber = "89990000701", TimeZone = TimeSpan.FromHours(3)
            });
        // Runs whether the user is new or reused, so the master flag is set on every open.
        await app.Post<Mobile_Profile_SetMaster_Result>("/api/profile/set/master", new Mobile_Profile_SetMaster_Model { IsMaster = true });
        return app;
    }

    /// <summary>Open, then Profile and one of its commands.</summary>
    public static async Task<MasterApp> Open(Phone phone, Func<ProfilePageViewModel, ICommand> command)
    {
        var app = await Open(phone);
        await app.FromProfile(command);
        return app;
    }

    /// <summary>Opens Profile and runs one of its commands.</summary>
    public async Task FromProfile(Func<ProfilePageViewModel, ICommand> command)
    {
        await NavigationService.Instance.NavigateTo("ProfilePage");
        // Shown waits for the profile view model and its loads, so the command runs against loaded
        // data.
        command(await Shown<ProfilePageViewModel>()).Execute(null);
    }

    /// <summary>Posts as the app's phone, as another part of the program would (to set up data).</summary>
    public async Task<T> Post<T>(string path, object body) => (await phone.Post<T>(path, body, Device)).Data!;

    /// <summary>Waits until the page shown has a view model of type T, and its loads are done, as a person waits.</summary>
    public async Task<T> Shown<T>() where T : BaseViewModel
    {
        // Matches by type only, so the instance returned is whatever page of type T is visible
        // once loads settle.
        await Phone.Until(() => PhoneHost.VisiblePage?.BindingContext is T);
        await Settled(typeof(T));
        return (T)PhoneHost.VisiblePage!.BindingContext!;
    }

    /// <summary>Waits until the page of this view model is shown again, the condition holds and its loads are done.</summary>
    public static async Task Back(BaseViewModel viewModel, Func<bool> condition)
    {
        // Compares by reference, so a new instance of the same view model type does not count as
        // coming back.
        await Phone.Until(() => PhoneHost.VisiblePage?.BindingContext == viewModel && condition());
        await Settled(viewModel.GetType());
    }

    private static Task Settled(Type viewModel)
    {
        var quiet = 0;
        // Needs two polls in a row with no work under way for that type, so a load that starts
        // right after another ends is still waited for. Example: counts 1, 0, 0 give quiet 0, 1, 2
        // and the wait ends on the third poll; 0, 1, 0, 0 resets to 0 on the second and ends on
        // the fourth. A negative count counts as quiet.
        return Phone.Until(() => (quiet = Loads.UnderWay[viewModel] > 0 ? 0 : quiet + 1) >= 2);
    }

    public async ValueTask DisposeAsync()
    {
        // At most ten steps back, so a page that never returns to start cannot loop forever.
        for (var i = 0; i < 10 && PhoneHost.VisiblePage != start; i++) await NavigationService.Instance.NavigateBack();
        // Later dialogs are still recorded but always answered null, whatever Answer holds.
        PhoneHost.Handler = request => { phone.Asked.Enqueue(request); return Task.FromResult<string?>(null); };
    }
}

/// <summary>
/// Work under way per view model type, from the app's log: navigation parameters set and StartLoadData calls, less
/// those processed and the loads done, skipped or failed.
/// </summary>
sealed class Loads : TraceListener
{
    /// <summary>
    /// The one instance that MasterApp reads and that its static constructor adds to
    /// Trace.Listeners.
    /// </summary>
    public static readonly Loads UnderWay = new();
    /// <summary>
    /// Start markers for the LOAD DATA or NAVIGATION tag: a StartLoadData call or navigation
    /// parameters set. Group 1 is the view model name.
    /// </summary>
    private static readonly Regex Begins = new(@"\[(?:LOAD DATA|NAVIGATION)\] (\w+) - (?:StartLoadData called|Navigation parameters set)");
    /// <summary>
    /// Three alternatives, each capturing the name in its own group: data loading completed or
    /// already done and parameters processed, a LOAD DATA ERROR line, or a NAVIGATION ERROR
    /// processing line.
    /// </summary>
    private static readonly Regex Ends = new(@"\[(?:LOAD DATA|NAVIGATION)\] (\w+) - (?:Data loading (?:completed|already)|Navigation parameters processed)|\[LOAD DATA ERROR\] (\w+):|\[NAVIGATION ERROR\] (\w+) - Error processing");
    /// <summary>
    /// Keyed by the type's simple name, since that is what the log lines carry.
    /// </summary>
    private readonly ConcurrentDictionary<string, int> _count = new();

    /// <summary>
    /// Zero for a type never seen in the log.
    /// </summary>
    public int this[Type viewModel] => _count.GetValueOrDefault(viewModel.Name);

    /// <summary>
    /// Only whole lines are parsed; partial writes are dropped.
    /// </summary>
    public override void Write(string? message) { }

    public override void WriteLine(string? message)
    {
        // A start match adds 1; otherwise the end pattern is tried and counts -1. A null message
        // is treated as empty.
        var (match, step) = Begins.Match(message ?? "") is { Success: true } begins ? (begins, 1) : (Ends.Match(message ?? ""), -1);
        // Takes the first successful group after group 0, whichever alternative matched. Example:
        // "[LOAD DATA ERROR] X:" matches the second end alternative, so group 2 gives X. With no
        // match the name is null and nothing changes.
        var name = match.Groups.Values.Skip(1).FirstOrDefault(group => group.Success)?.Value;
        // AddOrUpdate keeps the change atomic when log lines arrive on several threads.
        if (name != null) _count.AddOrUpdate(name, step, (_, count) => count + step);
    }
}

/// <summary>The master's catalogue (issue 7): categories, their groups, the groups' services, from Profile on.</summary>
[Collection("App")]
public class Catalogue(Phone phone)
{
    /// <summary>
    /// Creates a category through the add page, renames it, then deletes it after a first refused
    /// confirmation.
    /// </summary>
    [Fact]
    public async Task Categories()
    {
        // Disposal walks back to the page visible at open and resets the handler to answer null.
        await using var app = await MasterApp.Open(phone);
        await app.FromProfile(profile => profile.ServicesSetupCommand);
        var list = await app.Shown<MasterCategoryListPageViewModel>();
        list.AddCommand.Execute(null);
        var add = await app.Shown<MasterCategoryAddPageViewModel>();
        // no name: nothing is posted
        phone.Log.Clear();
        // The log was just cleared, so the check below sees only requests from this save.
        add.SaveCommand.Execute(null);
        Assert.DoesNotContain(phone.Log, line => line.Contains("/api/category/create"));
        add.Name = "Маникюр";
        add.Description = "Ногти";
        add.SaveCommand.Execute(null);
        // The add page must return to the list captured earlier and its collection must reload
        // with both fields.
        await MasterApp.Back(list, () => list.Collection.Any(c => c.Name == "Маникюр" && c.Description == "Ногти"));

        list.EditCategoryCommand.Execute(list.Collection.First(c => c.Name == "Маникюр"));
        var edit = await app.Shown<MasterCategoryEditPageViewModel>();
        // The edit page must come filled from the chosen item.
        Assert.Equal(("Маникюр", "Ногти"), (edit.Name, edit.Description));
        edit.Name = "Педикюр";
        edit.SaveCommand.Execute(null);
        // Both checks are needed: the new name present and the old one gone shows a rename, not an
        // added item.
        await MasterApp.Back(list, () => list.Collection.Any(c => c.Name == "Педикюр") && list.Collection.All(c => c.Name != "Маникюр"));

        // Kept before deleting so its Id can be checked after the list reloads.
        var category = list.Collection.First(c => c.Name == "Педикюр");
        list.EditCategoryCommand.Execute(category);
        edit = await app.Shown<MasterCategoryEditPageViewModel>();
        // deleting asks first; "Нет" keeps the category
        edit.DeleteCommand.Execute(null);
        // Answer is still null, so the handler refuses the confirmation and the edit page must
        // stay visible.
        await Phone.Until(() => phone.Asked.Any(q => q.Title == "Удаление категории"));
        Assert.Same(edit, PhoneHost.VisiblePage!.BindingContext);
        // From here the handler replies with this button whenever it is offered.
        app.Answer = "Да";
        edit.DeleteCommand.Execute(null);
        // Checked by Id, since names could repeat across runs on the same server.
        await MasterApp.Back(list, () => list.Collection.All(c => c.Id != category.Id));
    }

    /// <summary>
    /// Seeds a category through the API so the test starts at its group list, then adds, renames,
    /// opens and deletes a group.
    /// </summary>
    [Fact]
    public async Task GroupsOfACategory()
    {
        await using var app = await MasterApp.Open(phone);
        // Posted directly rather than through the screens, only to set up data.
        var categoryId = (await app.Post<Mobile_Category_Create_Result>("/api/category/create", new Mobile_Category_Create_Model { Name = "Волосы" })).Id;
        await app.FromProfile(profile => profile.ServicesSetupCommand);
        var categories = await app.Shown<MasterCategoryListPageViewModel>();
        // Selecting a category opens its group list.
        categories.SelectedItemCommand.Execute(categories.Collection.First(c => c.Id == categoryId));
        var list = await app.Shown<MasterGroupListPageViewModel>();
        list.AddCommand.Execute(null);
        var add = await app.Shown<MasterGroupAddPageViewModel>();
        add.Name = "Стрижки";
        add.SaveCommand.Execute(null);
        await MasterApp.Back(list, () => list.Collection.Any(g => g.Name == "Стрижки"));

        list.EditGroupCommand.Execute(list.Collection.First(g => g.Name == "Стрижки"));
        var edit = await app.Shown<MasterGroupEditPageViewModel>();
        Assert.Equal("Стрижки", edit.Name);
        edit.Name = "Укладки";
        edit.Description = "Праздничные";
        edit.SaveCommand.Execute(null);
        // Name and description are both changed, so both must read back in the reloaded list.
        await MasterApp.Back(list, () => list.Collection.Any(g => g.Name == "Укладки" && g.Description == "Праздничные"));

        // a group opens its services
        var group = list.Collection.First(g => g.Name == "Укладки");
        list.SelectedItemCommand.Execute(group);
        await app.Shown<MasterServiceListViewModel>();
        // Back through the service, so the next Shown waits for the edit page rather than for the
        // list.
        await NavigationService.Instance.NavigateBack();

        list.EditGroupCommand.Execute(group);
        edit = await app.Shown<MasterGroupEditPageViewModel>();
        app.Answer = "Да";
        edit.DeleteCommand.Execute(null);
        // The category was created in this test, so after this delete its group list is empty.
        await MasterApp.Back(list, () => list.Collection.Count == 0);
    }

    /// <summary>
    /// Seeds a category with one group, opens that group's services, then adds, edits and deletes a
    /// service.
    /// </summary>
    [Fact]
    public async Task ServicesOfAGroup()
    {
        await using var app = await MasterApp.Open(phone);
        var categoryId = (await app.Post<Mobile_Category_Create_Result>("/api/category/create", new Mobile_Category_Create_Model { Name = "Лицо" })).Id;
        await app.Post<Mobile_Group_Create_Result>("/api/group/create", new Mobile_Group_Create_Model { CategoryId = categoryId, Name = "Брови" });
        await app.FromProfile(profile => profile.ServicesSetupCommand);
        var categories = await app.Shown<MasterCategoryListPageViewModel>();
        categories.SelectedItemCommand.Execute(categories.Collection.First(c => c.Id == categoryId));
        var groups = await app.Shown<MasterGroupListPageViewModel>();
        // Index 0 is the group created just above, the only one in this new category.
        groups.SelectedItemCommand.Execute(groups.Collection[0]);
        var list = await app.Shown<MasterServiceListViewModel>();
        list.AddCommand.Execute(null);
        var add = await app.Shown<MasterServiceAddPageViewModel>();
        add.Name = "Коррекция";
        add.Price = 1500;
        add.Duration = TimeSpan.FromMinutes(90);
        add.SaveCommand.Execute(null);
        // The test never sets Active, so a new service must come back active by default.
        await MasterApp.Back(list, () => list.Collection.Any(s => s is { Name: "Коррекция", Price: 1500, Active: true }
                                                                && s.Duration == TimeSpan.FromMinutes(90)));

        var service = list.Collection.First(s => s.Name == "Коррекция");
        list.EditServiceCommand.Execute(service);
        var edit = await app.Shown<MasterServiceEditPageViewModel>();
        // Price, duration and active flag must round-trip through the server into the edit page.
        Assert.Equal(("Коррекция", 1500, TimeSpan.FromMinutes(90), true), (edit.Name, edit.Price, edit.Duration, edit.IsActive));
        edit.Price = 1800;
        edit.IsActive = false;
        edit.SaveCommand.Execute(null);
        // Both the new price and the inactive flag must show after the reload.
        await MasterApp.Back(list, () => list.Collection.Any(s => s is { Name: "Коррекция", Price: 1800, Active: false }));

        list.EditServiceCommand.Execute(service);
        edit = await app.Shown<MasterServiceEditPageViewModel>();
        app.Answer = "Да";
        edit.DeleteCommand.Execute(null);
        // The group held only this service, so the list must end empty.
        await MasterApp.Back(list, () => list.Collection.Count == 0);
    }
}
