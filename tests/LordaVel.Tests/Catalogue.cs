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
    public string? Answer;
    public string Device => PhoneHost.AndroidId;

    /// <summary>Registers the app's phone when the server does not know it, makes its user a master, opens Profile and runs one of its commands.</summary>
    public static async Task<MasterApp> Open(Phone phone, Func<ProfilePageViewModel, ICommand> command)
    {
        var app = new MasterApp(phone, PhoneHost.VisiblePage);
        PhoneHost.Handler = request => { phone.Asked.Enqueue(request); return Task.FromResult(request.Buttons.Contains(app.Answer) ? app.Answer : null); };
        if ((await phone.Post<Mobile_Device_Exists_Result>("/api/device/check", null, app.Device)).Data?.UserBind != true)
            await app.Post<Mobile_User_Create_Result>("/api/user/create", new Mobile_User_Create_Model
            {
                Name = "Ольга", Surname = "Мастерова", PhoneNumber = "89990000701", TimeZone = TimeSpan.FromHours(3)
            });
        await app.Post<Mobile_Profile_SetMaster_Result>("/api/profile/set/master", new Mobile_Profile_SetMaster_Model { IsMaster = true });
        await NavigationService.Instance.NavigateTo("ProfilePage");
        command(await app.Shown<ProfilePageViewModel>()).Execute(null);
        return app;
    }

    /// <summary>Posts as the app's phone, as another part of the program would (to set up data).</summary>
    public async Task<T> Post<T>(string path, object body) => (await phone.Post<T>(path, body, Device)).Data!;

    /// <summary>Waits until the page shown has a view model of type T that has stopped loading (300 ms quiet), as a person waits.</summary>
    public async Task<T> Shown<T>() where T : BaseViewModel
    {
        await Phone.Until(() => PhoneHost.VisiblePage?.BindingContext is T);
        var viewModel = (T)PhoneHost.VisiblePage!.BindingContext!;
        var quiet = 0;
        await Phone.Until(() => (quiet = viewModel.IsLoading || viewModel.IsRefreshing ? 0 : quiet + 1) >= 4);
        return viewModel;
    }

    /// <summary>Waits until the page of this view model is shown again and the condition holds.</summary>
    public static Task Back(object viewModel, Func<bool> condition) =>
        Phone.Until(() => PhoneHost.VisiblePage?.BindingContext == viewModel && condition());

    public async ValueTask DisposeAsync()
    {
        for (var i = 0; i < 10 && PhoneHost.VisiblePage != start; i++) await NavigationService.Instance.NavigateBack();
        PhoneHost.Handler = request => { phone.Asked.Enqueue(request); return Task.FromResult<string?>(null); };
    }
}

/// <summary>The master's catalogue (issue 7): categories, their groups, the groups' services, from Profile on.</summary>
[Collection("App")]
public class Catalogue(Phone phone)
{
    [Fact]
    public async Task Categories()
    {
        await using var app = await MasterApp.Open(phone, profile => profile.ServicesSetupCommand);
        var list = await app.Shown<MasterCategoryListPageViewModel>();
        list.AddCommand.Execute(null);
        var add = await app.Shown<MasterCategoryAddPageViewModel>();
        // no name: nothing is posted
        phone.Log.Clear();
        add.SaveCommand.Execute(null);
        Assert.DoesNotContain(phone.Log, line => line.Contains("/api/category/create"));
        add.Name = "Маникюр";
        add.Description = "Ногти";
        add.SaveCommand.Execute(null);
        await MasterApp.Back(list, () => list.Collection.Any(c => c.Name == "Маникюр" && c.Description == "Ногти"));

        list.EditCategoryCommand.Execute(list.Collection.First(c => c.Name == "Маникюр"));
        var edit = await app.Shown<MasterCategoryEditPageViewModel>();
        await Phone.Until(() => edit.Name == "Маникюр");
        edit.Name = "Педикюр";
        edit.SaveCommand.Execute(null);
        await MasterApp.Back(list, () => list.Collection.Any(c => c.Name == "Педикюр") && list.Collection.All(c => c.Name != "Маникюр"));

        var category = list.Collection.First(c => c.Name == "Педикюр");
        list.EditCategoryCommand.Execute(category);
        edit = await app.Shown<MasterCategoryEditPageViewModel>();
        // deleting asks first; "Нет" keeps the category
        edit.DeleteCommand.Execute(null);
        await Phone.Until(() => phone.Asked.Any(q => q.Title == "Удаление категории"));
        Assert.Same(edit, PhoneHost.VisiblePage!.BindingContext);
        app.Answer = "Да";
        edit.DeleteCommand.Execute(null);
        await MasterApp.Back(list, () => list.Collection.All(c => c.Id != category.Id));
    }

    [Fact]
    public async Task GroupsOfACategory()
    {
        await using var app = await MasterApp.Open(phone, profile => profile.ServicesSetupCommand);
        var categoryId = (await app.Post<Mobile_Category_Create_Result>("/api/category/create", new Mobile_Category_Create_Model { Name = "Волосы" })).Id;
        var categories = await app.Shown<MasterCategoryListPageViewModel>();
        await Phone.Until(() => categories.Collection.Any(c => c.Id == categoryId));
        categories.SelectedItemCommand.Execute(categories.Collection.First(c => c.Id == categoryId));
        var list = await app.Shown<MasterGroupListPageViewModel>();
        list.AddCommand.Execute(null);
        var add = await app.Shown<MasterGroupAddPageViewModel>();
        add.Name = "Стрижки";
        add.SaveCommand.Execute(null);
        await MasterApp.Back(list, () => list.Collection.Any(g => g.Name == "Стрижки"));

        list.EditGroupCommand.Execute(list.Collection.First(g => g.Name == "Стрижки"));
        var edit = await app.Shown<MasterGroupEditPageViewModel>();
        await Phone.Until(() => edit.Name == "Стрижки");
        edit.Name = "Укладки";
        edit.Description = "Праздничные";
        edit.SaveCommand.Execute(null);
        await MasterApp.Back(list, () => list.Collection.Any(g => g.Name == "Укладки" && g.Description == "Праздничные"));

        // a group opens its services
        var group = list.Collection.First(g => g.Name == "Укладки");
        list.SelectedItemCommand.Execute(group);
        await app.Shown<MasterServiceListViewModel>();
        await NavigationService.Instance.NavigateBack();

        list.EditGroupCommand.Execute(group);
        edit = await app.Shown<MasterGroupEditPageViewModel>();
        app.Answer = "Да";
        edit.DeleteCommand.Execute(null);
        await MasterApp.Back(list, () => list.Collection.Count == 0);
    }

    [Fact]
    public async Task ServicesOfAGroup()
    {
        await using var app = await MasterApp.Open(phone, profile => profile.ServicesSetupCommand);
        var categoryId = (await app.Post<Mobile_Category_Create_Result>("/api/category/create", new Mobile_Category_Create_Model { Name = "Лицо" })).Id;
        await app.Post<Mobile_Group_Create_Result>("/api/group/create", new Mobile_Group_Create_Model { CategoryId = categoryId, Name = "Брови" });
        var categories = await app.Shown<MasterCategoryListPageViewModel>();
        await Phone.Until(() => categories.Collection.Any(c => c.Id == categoryId));
        categories.SelectedItemCommand.Execute(categories.Collection.First(c => c.Id == categoryId));
        var groups = await app.Shown<MasterGroupListPageViewModel>();
        await Phone.Until(() => groups.Collection.Count == 1);
        groups.SelectedItemCommand.Execute(groups.Collection[0]);
        var list = await app.Shown<MasterServiceListViewModel>();
        list.AddCommand.Execute(null);
        var add = await app.Shown<MasterServiceAddPageViewModel>();
        add.Name = "Коррекция";
        add.Price = 1500;
        add.Duration = TimeSpan.FromMinutes(90);
        add.SaveCommand.Execute(null);
        await MasterApp.Back(list, () => list.Collection.Any(s => s is { Name: "Коррекция", Price: 1500, Active: true }
                                                                && s.Duration == TimeSpan.FromMinutes(90)));

        var service = list.Collection.First(s => s.Name == "Коррекция");
        list.EditServiceCommand.Execute(service);
        var edit = await app.Shown<MasterServiceEditPageViewModel>();
        await Phone.Until(() => edit.Name == "Коррекция" && edit.IsActive);
        edit.Price = 1800;
        edit.IsActive = false;
        edit.SaveCommand.Execute(null);
        await MasterApp.Back(list, () => list.Collection.Any(s => s is { Name: "Коррекция", Price: 1800, Active: false }));

        list.EditServiceCommand.Execute(service);
        edit = await app.Shown<MasterServiceEditPageViewModel>();
        app.Answer = "Да";
        edit.DeleteCommand.Execute(null);
        await MasterApp.Back(list, () => list.Collection.Count == 0);
    }
}
