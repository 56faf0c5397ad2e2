using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Xml.Linq;
using Beauty;
using LordaVel;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.Pages.Home;
using LordaVel.Infrastructure.Base.Pages.MasterAppointmentEdit;
using LordaVel.Infrastructure.Base.Pages.MasterContactAdd;
using LordaVel.Infrastructure.Base.Pages.MasterContactComing;
using LordaVel.Infrastructure.Base.Pages.MasterContactEdit;
using LordaVel.Infrastructure.Base.Pages.MasterContactList;
using LordaVel.Infrastructure.Base.Pages.MasterSelectServiceList;
using Maui.Stub;
using Microsoft.Maui.Controls;

/// <summary>
/// The app's own phone as a person uses it: registered (as a master when asked), on a Home page of its own; the page
/// shown, its view's buttons pressed (a button whose IsEnabled binding is off does nothing), the answers the person
/// gives (Answer), and on Dispose back to the page it started on.
/// </summary>
sealed class PhoneUser(Phone phone) : IAsyncDisposable
{
    public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
    readonly Page? _start = PhoneHost.VisiblePage;
    public string? Answer;

    public static async Task<PhoneUser> Open(Phone phone, bool master = true)
    {
        var user = new PhoneUser(phone);
        PhoneHost.Handler = request => { phone.Asked.Enqueue(request); return Task.FromResult(request.Buttons.Contains(user.Answer) ? user.Answer : null); };
        if ((await phone.Post<Mobile_Device_Exists_Result>("/api/device/check", null, PhoneHost.AndroidId)).Data?.UserBind != true)
            await user.Post<Mobile_User_Create_Result>("/api/user/create", new Mobile_User_Create_Model
            {
                Name = "Ирина", Surname = "Мастерова", PhoneNumber = "89990000901", TimeZone = TimeSpan.FromHours(3)
            });
        await user.Post<Mobile_Profile_SetMaster_Result>("/api/profile/set/master", new Mobile_Profile_SetMaster_Model { IsMaster = master });
        await Shell.Current!.Navigation.PushAsync(new HomePage(), false);
        var home = await Shown<HomePageViewModel>();
        await Phone.Until(() => home.HomeTiles.Count == (master ? 6 : 4));
        return user;
    }

    /// <summary>Posts as the app's phone (to set up data).</summary>
    public async Task<T> Post<T>(string path, object body) => (await phone.Post<T>(path, body, PhoneHost.AndroidId)).Data!;

    /// <summary>Taps Home's tile.</summary>
    public static void Tile(string title) =>
        ((HomePageViewModel)PhoneHost.VisiblePage!.BindingContext!).HomeTiles.First(t => t.Title == title).Command!.Execute(null);

    /// <summary>Waits until the page shown has a view model of type T (and as long as a person looks at it).</summary>
    public static async Task<T> Shown<T>()
    {
        await Phone.Until(() => PhoneHost.VisiblePage?.BindingContext is T);
        await Task.Delay(300);
        return (T)PhoneHost.VisiblePage!.BindingContext!;
    }

    /// <summary>Waits until the page of this view model is shown again and the condition holds.</summary>
    public static Task Back(object viewModel, Func<bool> condition) =>
        Phone.Until(() => PhoneHost.VisiblePage?.BindingContext == viewModel && condition());

    /// <summary>Presses the control of the page shown whose Command binds this command; false when it is disabled.</summary>
    public static bool Press(string command, object? parameter = null)
    {
        var page = PhoneHost.VisiblePage!;
        var control = View(page.GetType()).Descendants().FirstOrDefault(e => e.Attributes()
                          .Any(a => a.Name.LocalName == "Command" && Regex.IsMatch(a.Value, $@"\b{command}\b")))
                      ?? throw new InvalidOperationException($"{page.GetType().Name} shows nothing that runs {command}");
        var vm = page.BindingContext!;
        var run = (ICommand)vm.GetType().GetProperty(command)!.GetValue(vm)!;
        if (control.Attribute("IsEnabled")?.Value is { } enabled
            && vm.GetType().GetProperty(Regex.Match(enabled, @"\{Binding (\w+)").Groups[1].Value)!.GetValue(vm) is false
            || !run.CanExecute(parameter)) return false;
        run.Execute(parameter);
        return true;
    }

    /// <summary>The page's .xaml as the app embeds it.</summary>
    public static XDocument View(Type page)
    {
        var assembly = page.Assembly;
        return assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml"))
            .Select(n => XDocument.Load(assembly.GetManifestResourceStream(n)!))
            .Single(x => x.Root!.Attribute(X + "Class")?.Value == page.FullName);
    }

    /// <summary>The type that the element's x:DataType (or its nearest parent's) names.</summary>
    public static Type DataType(XElement element)
    {
        var name = element.AncestorsAndSelf().Select(e => e.Attribute(X + "DataType")?.Value).First(v => v != null)!.Split(':');
        var ns = element.GetNamespaceOfPrefix(name[0])!.NamespaceName["clr-namespace:".Length..].Split(';')[0];
        return typeof(HomePage).Assembly.GetType($"{ns}.{name[1]}", true)!;
    }

    public async ValueTask DisposeAsync()
    {
        for (var i = 0; i < 15 && PhoneHost.VisiblePage != _start; i++) await NavigationService.Instance.NavigateBack();
        PhoneHost.Handler = request => { phone.Asked.Enqueue(request); return Task.FromResult<string?>(null); };
    }
}

/// <summary>The master's contacts (issue 9): list, add, edit, invite, from Home on.</summary>
[Collection("App")]
public class Contacts(Phone phone)
{
    [Fact]
    public async Task ListRefreshesOpensAddsAndInvites()
    {
        await using var app = await PhoneUser.Open(phone);
        await app.Post<Mobile_Contact_Create4Master_Result>("/api/contact/create/4/master", new Mobile_Contact_Create4Master_Model { Alias = "Вера", Phone = "89990009101" });
        PhoneUser.Tile("Мои клиенты");
        var list = await PhoneUser.Shown<MasterContactListPageViewModel>();
        await Phone.Until(() => list.Collection.Any(c => c.Alias == "Вера" && c.Phone == "89990009101"));
        await app.Post<Mobile_Contact_Create4Master_Result>("/api/contact/create/4/master", new Mobile_Contact_Create4Master_Model { Alias = "Влада" });
        Assert.True(PhoneUser.Press("RefreshCommand"));
        await Phone.Until(() => list.Collection.Any(c => c.Alias == "Влада"));

        Assert.True(PhoneUser.Press("SelectedItemCommand", list.Collection.First(c => c.Alias == "Вера")));
        var edit = await PhoneUser.Shown<MasterContactEditPageViewModel>();
        await Phone.Until(() => edit.Phone == "89990009101");
        await NavigationService.Instance.NavigateBack();
        Assert.True(PhoneUser.Press("AddContactCommand"));
        await PhoneUser.Shown<MasterContactAddViewModel>();
        await NavigationService.Instance.NavigateBack();
        Assert.True(PhoneUser.Press("NavigateToContactComingCommand"));
        await PhoneUser.Shown<MasterContactComingPageViewModel>();
    }

    [Fact]
    public async Task AddsAContactOnlyWithAGoodPhone()
    {
        await using var app = await PhoneUser.Open(phone);
        PhoneUser.Tile("Мои клиенты");
        var list = await PhoneUser.Shown<MasterContactListPageViewModel>();
        PhoneUser.Press("AddContactCommand");
        var add = await PhoneUser.Shown<MasterContactAddViewModel>();
        add.Alias = "ольга смирнова";
        add.PhoneNumber = "8999000910";
        // the save button is off: nothing is posted
        Assert.False(PhoneUser.Press("SaveContactCommand"));
        add.PhoneNumber = "+7 999 000-91-02";
        PhoneUser.Press("SelectFemaleGenderCommand");
        add.Comment = "по средам";
        Assert.True(PhoneUser.Press("SaveContactCommand"));
        await PhoneUser.Back(list, () => list.Collection.Any(c => c is { Alias: "Ольга Смирнова", Phone: "89990009102", Male: false }));
    }

    [Fact]
    public async Task EditsAContactCallsWritesAndBooks()
    {
        await using var app = await PhoneUser.Open(phone);
        await app.Post<Mobile_Contact_Create4Master_Result>("/api/contact/create/4/master", new Mobile_Contact_Create4Master_Model { Alias = "Зоя", Phone = "89990009103" });
        var userId = (await app.Post<Mobile_Contact_List4Master_Result[]>("/api/contact/list/4/master", new { })).First(c => c.Alias == "Зоя").UserId;
        await app.Post<Mobile_BookingCart_Create_Result>("/api/bookingcart/create/4/master", new Mobile_BookingCart_Create_Model
        {
            UserId = userId, DateStart = DateTime.Today.AddDays(1).AddHours(10), Duration = TimeSpan.FromHours(1), ServiceIds = []
        });
        PhoneUser.Tile("Мои клиенты");
        var list = await PhoneUser.Shown<MasterContactListPageViewModel>();
        await Phone.Until(() => list.Collection.Any(c => c.Alias == "Зоя"));
        PhoneUser.Press("SelectedItemCommand", list.Collection.First(c => c.Alias == "Зоя"));
        var edit = await PhoneUser.Shown<MasterContactEditPageViewModel>();
        await Phone.Until(() => edit.Phone == "89990009103" && edit.Appointments.Count == 1 && !edit.CanSave);

        edit.Alias = "Зоя Ивановна";
        edit.BlackList = true;
        edit.Comment = "VIP";
        Assert.True(PhoneUser.Press("SaveContactCommand"));
        await Phone.Until(async () => await app.Post<Mobile_Contact_Read4Master_Result>("/api/contact/read/4/master",
            new Mobile_Contact_Read4Master_Model { UserId = userId }) is { Alias: "Зоя Ивановна", BlackList: true, Comment: "VIP" });

        PhoneUser.Press("CallPhoneCommand");
        PhoneUser.Press("SendSmsCommand");
        PhoneUser.Press("SendInvitationCommand");
        await Phone.Until(() => phone.Asked.Any(q => q is { Kind: "dial", Message: "89990009103" })
                                && phone.Asked.Any(q => q is { Kind: "sms", Title: "89990009103" } && q.Message!.StartsWith("Иная"))
                                && phone.Asked.Any(q => q.Kind == "sms" && q.Message!.EndsWith(Config.CurrentBaseUrl + "/api/appupdate/download")));

        PhoneUser.Press("NavigateToAppointmentEditCommand", edit.Appointments[0]);
        var appointment = await PhoneUser.Shown<MasterAppointmentEditViewModel>();
        await Phone.Until(() => appointment.ClientName == "Зоя Ивановна");
        await NavigationService.Instance.NavigateBack();
        PhoneUser.Press("CreateAppointmentCommand");
        await PhoneUser.Shown<MasterSelectServiceListViewModel>();
    }

    [Fact]
    public async Task InvitesTheContactsWithoutTheApp()
    {
        await using var app = await PhoneUser.Open(phone);
        foreach (var (alias, number) in new[] { ("Инна", "89990009104"), ("Нина", "89990009105") })
            await app.Post<Mobile_Contact_Create4Master_Result>("/api/contact/create/4/master", new Mobile_Contact_Create4Master_Model { Alias = alias, Phone = number });
        var outbox = Path.Combine(AppContext.BaseDirectory, "sms-outbox.txt");
        var sent = File.Exists(outbox) ? File.ReadAllLines(outbox).Length : 0;
        PhoneUser.Tile("Мои клиенты");
        var list = await PhoneUser.Shown<MasterContactListPageViewModel>();
        PhoneUser.Press("NavigateToContactComingCommand");
        var coming = await PhoneUser.Shown<MasterContactComingPageViewModel>();
        await Phone.Until(() => coming.Contacts.Count(c => c.Alias is "Инна" or "Нина") == 2);

        // all, then all but one
        coming.SelectAll = true;
        Assert.All(coming.Contacts, c => Assert.True(c.IsSelected));
        coming.Contacts.First(c => c.Alias == "Инна").IsSelected = false;
        Assert.True(coming.IsIndeterminate);
        PhoneUser.Press("SendViaServiceCommand");
        await PhoneUser.Back(list, () => true);
        var invited = File.ReadLines(outbox).Skip(sent).Select(l => l.Split('\t')[0]).ToList();
        Assert.Contains("89990009105", invited);
        Assert.DoesNotContain("89990009104", invited);

        // one, through the phone's SMS composer
        PhoneUser.Press("NavigateToContactComingCommand");
        coming = await PhoneUser.Shown<MasterContactComingPageViewModel>();
        await Phone.Until(() => coming.Contacts.Any(c => c.Alias == "Инна"));
        coming.Contacts.First(c => c.Alias == "Инна").IsSelected = true;
        PhoneUser.Press("SendViaSmsManagerCommand");
        await PhoneUser.Back(list, () => phone.Asked.Any(q => q is { Kind: "sms", Title: "89990009104" }));
    }

    [Fact]
    public void ViewsBindWhatTheirViewModelsHave()
    {
        foreach (var view in typeof(HomePage).Assembly.GetTypes()
                     .Where(t => Regex.IsMatch(t.Namespace ?? "", @"\.Pages\.(MasterContact|MasterSelectServiceList)") && t.IsSubclassOf(typeof(Page)))
                     .Select(PhoneUser.View))
        {
            foreach (var element in view.Descendants())
            {
                var type = PhoneUser.DataType(element);
                foreach (var binding in element.Attributes().Where(a => !a.Value.Contains("Source="))
                             .Select(a => Regex.Match(a.Value, @"^\{Binding (?:Path=)?(\w+)")).Where(m => m.Success))
                    Assert.True(type.GetProperty(binding.Groups[1].Value) != null, $"{view.Root!.Attribute(PhoneUser.X + "Class")!.Value}: {binding.Value} on {type.Name}");
            }
        }
    }
}
