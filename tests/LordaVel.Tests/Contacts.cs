/*
 * Tests the master's contact screens by pressing controls as a person would. A press finds the
 * control bound to a command in the page's embedded XAML and honours that control's IsEnabled
 * binding. Screen provides the view lookup, the press and x:DataType resolution. The tests open
 * the app as a master through MasterApp, seed contacts, slots and bookings through the API, and
 * wait with Phone.Until and MasterApp.Back. The last test runs nothing: it checks that every
 * binding path in the selected views names a property of the view model type in scope.
 */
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
/// What the person sees and presses on the page shown: its view (.xaml as the app embeds it), the control that runs a
/// command (a control whose IsEnabled binding is off does nothing), Home's tiles.
/// </summary>
static class Screen
{
    /// <summary>
    /// XAML namespace of the x:Class and x:DataType attributes.
    /// </summary>
    public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";

    /// <summary>Opens a Home page of the app's phone (made a master by MasterApp) and taps one of its tiles.</summary>
    public static async Task<HomePageViewModel> Home(MasterApp app, string? tile = null)
    {
        // Pushes a new HomePage without animation instead of navigating by route.
        await Shell.Current!.Navigation.PushAsync(new HomePage(), false);
        var home = await app.Shown<HomePageViewModel>();
        // Waits for the six tiles to be built; an unknown or null tile title taps nothing.
        await Phone.Until(() => home.HomeTiles.Count == 6);
        home.HomeTiles.FirstOrDefault(t => t.Title == tile)?.Command!.Execute(null);
        return home;
    }

    /// <summary>Presses the control of the page shown whose Command binds this command; false when it is disabled.</summary>
    public static bool Press(string command, object? parameter = null)
    {
        var page = PhoneHost.VisiblePage!;
        // Takes the first element whose Command attribute names the command as a whole word, so
        // RefreshCommand does not match inside MyRefreshCommand. Throws when the view has no such
        // control.
        var control = View(page.GetType()).Descendants().FirstOrDefault(e => e.Attributes()
                          .Any(a => a.Name.LocalName == "Command" && Regex.IsMatch(a.Value, $@"\b{command}\b")))
                      ?? throw new InvalidOperationException($"{page.GetType().Name} shows nothing that runs {command}");
        var vm = page.BindingContext!;
        // Read by property name, so the name passed must be the exact view model property, not
        // merely text in the binding.
        var run = (ICommand)vm.GetType().GetProperty(command)!.GetValue(vm)!;
        // Grouped as (IsEnabled bound and false) or CanExecute false; either way nothing runs and
        // false is returned. Only the {Binding Name} form of IsEnabled is read.
        if (control.Attribute("IsEnabled")?.Value is { } enabled
            && vm.GetType().GetProperty(Regex.Match(enabled, @"\{Binding (\w+)").Groups[1].Value)!.GetValue(vm) is false
            || !run.CanExecute(parameter)) return false;
        run.Execute(parameter);
        return true;
    }

    /// <summary>The page's .xaml as the app embeds it.</summary>
    public static XDocument View(Type page)
    {
        // Loads every embedded .xaml of the page's assembly and keeps the one whose x:Class is the
        // page's full name; Single throws when there are none or several.
        var assembly = page.Assembly;
        return assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml"))
            .Select(n => XDocument.Load(assembly.GetManifestResourceStream(n)!))
            .Single(x => x.Root!.Attribute(X + "Class")?.Value == page.FullName);
    }

    /// <summary>The type that the element's x:DataType (or its nearest parent's) names.</summary>
    public static Type DataType(XElement element)
    {
        // Walks from the element up to the root, takes the first x:DataType, and splits it into
        // prefix and type name.
        var name = element.AncestorsAndSelf().Select(e => e.Attribute(X + "DataType")?.Value).First(v => v != null)!.Split(':');
        // Resolves the prefix to its xmlns and keeps the text after "clr-namespace:" up to the
        // first ';'. Example: "clr-namespace:A.B;assembly=C" gives "A.B".
        var ns = element.GetNamespaceOfPrefix(name[0])!.NamespaceName["clr-namespace:".Length..].Split(';')[0];
        // Searched in the app's assembly; the true argument makes a missing type throw.
        return typeof(HomePage).Assembly.GetType($"{ns}.{name[1]}", true)!;
    }
}

/// <summary>The master's contacts (issue 9): list, add, edit, invite, from Profile on.</summary>
[Collection("App")]
public class Contacts(Phone phone)
{
    /// <summary>
    /// Covers one contact added by the master and one created when a client books by herself, a
    /// refresh, and the list's three navigation controls.
    /// </summary>
    [Fact]
    public async Task ListRefreshesOpensAddsAndInvites()
    {
        // Opening with RefreshCommand leaves Profile shown; the contact list is reached later
        // through a Home tile.
        await using var app = await MasterApp.Open(phone, profile => profile.RefreshCommand);
        await app.Post<Mobile_Contact_Create4Master_Result>("/api/contact/create/4/master", new Mobile_Contact_Create4Master_Model { Alias = "Вера", Phone = "89990009101" });
        // a client who books by herself is a contact under her own name
        await phone.Post<Mobile_User_Create_Result>("/api/user/create", new Mobile_User_Create_Model
        {
            Name = "Мира", Surname = "Сама", PhoneNumber = "89990009109", TimeZone = TimeSpan.FromHours(3)
        }, "test-client-self");
        // Sent under a second device code, so the booking comes from a user other than the master.
        // The master's id is read from the devices table by the app's device code.
        await phone.Post<Mobile_BookingCart_Create_Result>("/api/bookingcart/create/4/service", new Mobile_BookingCart_Create_Model
        {
            MasterId = (Guid)(await NewPhone.Db("select user_id from beauty.devices where code = @code", app.Device))!, ServiceIds = [],
            SlotId = (await app.Post<Mobile_Slot_Create_Result>("/api/slot/create", new Mobile_Slot_Create_Model
            {
                DateStart = new DateTime(2032, 3, 1, 10, 0, 0), DateEnd = new DateTime(2032, 3, 1, 11, 0, 0), Active = true
            })).Id
        }, "test-client-self");
        await Screen.Home(app, "Мои клиенты");
        var list = await app.Shown<MasterContactListPageViewModel>();
        // The self-booked client's alias is her name and surname joined by a space.
        await Phone.Until(() => list.Collection.Any(c => c.Alias == "Вера" && c.Phone == "89990009101")
                                && list.Collection.Any(c => c is { Alias: "Мира Сама", Phone: "89990009109" }));
        // Added after the list loaded, so it can appear only through the refresh press.
        await app.Post<Mobile_Contact_Create4Master_Result>("/api/contact/create/4/master", new Mobile_Contact_Create4Master_Model { Alias = "Влада" });
        Assert.True(Screen.Press("RefreshCommand"));
        await Phone.Until(() => list.Collection.Any(c => c.Alias == "Влада"));

        Assert.True(Screen.Press("SelectedItemCommand", list.Collection.First(c => c.Alias == "Вера")));
        var edit = await app.Shown<MasterContactEditPageViewModel>();
        await Phone.Until(() => edit.Phone == "89990009101");
        // Goes back through the service between presses, since only the list's controls are under
        // test.
        await NavigationService.Instance.NavigateBack();
        Assert.True(Screen.Press("AddContactCommand"));
        await app.Shown<MasterContactAddViewModel>();
        await NavigationService.Instance.NavigateBack();
        Assert.True(Screen.Press("NavigateToContactComingCommand"));
        await app.Shown<MasterContactComingPageViewModel>();
    }

    /// <summary>
    /// A ten-digit number keeps save disabled. A formatted +7 number is stored as 8 followed by ten
    /// digits, and the alias comes back capitalised word by word.
    /// </summary>
    [Fact]
    public async Task AddsAContactOnlyWithAGoodPhone()
    {
        await using var app = await MasterApp.Open(phone, profile => profile.ContactsCommand);
        var list = await app.Shown<MasterContactListPageViewModel>();
        Screen.Press("AddContactCommand");
        var add = await app.Shown<MasterContactAddViewModel>();
        add.Alias = "ольга смирнова";
        // Ten digits, one short of the eleven in the number saved later.
        add.PhoneNumber = "8999000910";
        // the save button is off: nothing is posted
        Assert.False(Screen.Press("SaveContactCommand"));
        add.PhoneNumber = "+7 999 000-91-02";
        Screen.Press("SelectFemaleGenderCommand");
        add.Comment = "по средам";
        Assert.True(Screen.Press("SaveContactCommand"));
        // Male false comes from the female gender press.
        await MasterApp.Back(list, () => list.Collection.Any(c => c is { Alias: "Ольга Смирнова", Phone: "89990009102", Male: false }));
    }

    /// <summary>
    /// Edits a contact that has one booking, then checks the call, SMS and invitation requests and
    /// both routes to appointments.
    /// </summary>
    [Fact]
    public async Task EditsAContactCallsWritesAndBooks()
    {
        await using var app = await MasterApp.Open(phone, profile => profile.ContactsCommand);
        await app.Post<Mobile_Contact_Create4Master_Result>("/api/contact/create/4/master", new Mobile_Contact_Create4Master_Model { Alias = "Зоя", Phone = "89990009103" });
        // The list gives the user id that the read and booking endpoints key a contact by.
        var userId = (await app.Post<Mobile_Contact_List4Master_Result[]>("/api/contact/list/4/master", new { })).First(c => c.Alias == "Зоя").UserId;
        // Booked by the master tomorrow at ten for one hour, so the edit page must list exactly
        // one appointment.
        await app.Post<Mobile_BookingCart_Create_Result>("/api/bookingcart/create/4/master", new Mobile_BookingCart_Create_Model
        {
            UserId = userId, DateStart = DateTime.Today.AddDays(1).AddHours(10), Duration = TimeSpan.FromHours(1), ServiceIds = []
        });
        var list = await app.Shown<MasterContactListPageViewModel>();
        await Phone.Until(() => list.Collection.Any(c => c.Alias == "Зоя"));
        Screen.Press("SelectedItemCommand", list.Collection.First(c => c.Alias == "Зоя"));
        var edit = await app.Shown<MasterContactEditPageViewModel>();
        // CanSave must be false until something is edited.
        await Phone.Until(() => edit.Phone == "89990009103" && edit.Appointments.Count == 1 && !edit.CanSave);

        edit.Alias = "Зоя Ивановна";
        edit.BlackList = true;
        edit.Comment = "VIP";
        Assert.True(Screen.Press("SaveContactCommand"));
        // Takes an async condition here, polling the server until the saved fields read back.
        await Phone.Until(async () => await app.Post<Mobile_Contact_Read4Master_Result>("/api/contact/read/4/master",
            new Mobile_Contact_Read4Master_Model { UserId = userId }) is { Alias: "Зоя Ивановна", BlackList: true, Comment: "VIP" });

        Screen.Press("CallPhoneCommand");
        Screen.Press("SendSmsCommand");
        Screen.Press("SendInvitationCommand");
        // All three reach the phone host's handler, which records them in phone.Asked. The
        // invitation is an SMS whose text ends with the download link built from the current base
        // URL.
        await Phone.Until(() => phone.Asked.Any(q => q is { Kind: "dial", Message: "89990009103" })
                                && phone.Asked.Any(q => q is { Kind: "sms", Title: "89990009103" } && q.Message!.StartsWith("Иная"))
                                && phone.Asked.Any(q => q.Kind == "sms" && q.Message!.EndsWith(Config.CurrentBaseUrl + "/api/appupdate/download")));

        // Opens the booked appointment, whose client name must follow the renamed alias.
        Screen.Press("NavigateToAppointmentEditCommand", edit.Appointments[0]);
        var appointment = await app.Shown<MasterAppointmentEditViewModel>();
        await Phone.Until(() => appointment.ClientName == "Зоя Ивановна");
        await NavigationService.Instance.NavigateBack();
        Screen.Press("CreateAppointmentCommand");
        await app.Shown<MasterSelectServiceListViewModel>();
    }

    /// <summary>
    /// Invites two contacts without the app through the server, first unreachable and then for
    /// real, then one through the phone's SMS composer.
    /// </summary>
    [Fact]
    public async Task InvitesTheContactsWithoutTheApp()
    {
        await using var app = await MasterApp.Open(phone, profile => profile.ContactsCommand);
        foreach (var (alias, number) in new[] { ("Инна", "89990009104"), ("Нина", "89990009105") })
            await app.Post<Mobile_Contact_Create4Master_Result>("/api/contact/create/4/master", new Mobile_Contact_Create4Master_Model { Alias = alias, Phone = number });
        var outbox = Path.Combine(AppContext.BaseDirectory, "sms-outbox.txt");
        // Sends are read from this outbox file, one tab-separated line each with the number first.
        // Lines already present are counted now so that only this test's sends are checked.
        var sent = File.Exists(outbox) ? File.ReadAllLines(outbox).Length : 0;
        var list = await app.Shown<MasterContactListPageViewModel>();
        Screen.Press("NavigateToContactComingCommand");
        var coming = await app.Shown<MasterContactComingPageViewModel>();
        await Phone.Until(() => coming.Contacts.Count(c => c.Alias is "Инна" or "Нина") == 2);

        // all, then all but one
        coming.SelectAll = true;
        Assert.All(coming.Contacts, c => Assert.True(c.IsSelected));
        coming.Contacts.First(c => c.Alias == "Инна").IsSelected = false;
        // Deselecting one of several selected contacts puts the select-all box in its
        // indeterminate state.
        Assert.True(coming.IsIndeterminate);

        // the server out of reach: an error, and the page stays
        var (server, asked) = (Config.CurrentBaseUrl, phone.Asked.Count);
        // A free local port has nothing listening, so the send cannot connect.
        Config.CurrentBaseUrl = $"http://127.0.0.1:{Phone.FreePort()}";
        Screen.Press("SendViaServiceCommand");
        // Only dialogs after the count taken before the press are checked.
        await Phone.Until(() => phone.Asked.Skip(asked).Any(q => q.Title == "Ошибка"));
        // Restored before the next send, which must reach the real server.
        Config.CurrentBaseUrl = server;
        Assert.DoesNotContain(phone.Asked.Skip(asked), q => q.Title == "Приглашения отправлены");
        Assert.Same(coming, PhoneHost.VisiblePage?.BindingContext);

        Screen.Press("SendViaServiceCommand");
        // A true condition just waits for the list page and its loads.
        await MasterApp.Back(list, () => true);
        // The deselected contact's number must be missing from the new lines and the other one
        // present.
        var invited = File.ReadLines(outbox).Skip(sent).Select(l => l.Split('\t')[0]).ToList();
        Assert.Contains("89990009105", invited);
        Assert.DoesNotContain("89990009104", invited);

        // one, through the phone's SMS composer
        Screen.Press("NavigateToContactComingCommand");
        coming = await app.Shown<MasterContactComingPageViewModel>();
        await Phone.Until(() => coming.Contacts.Any(c => c.Alias == "Инна"));
        // Selects only the contact left out of the earlier send.
        coming.Contacts.First(c => c.Alias == "Инна").IsSelected = true;
        Screen.Press("SendViaSmsManagerCommand");
        await MasterApp.Back(list, () => phone.Asked.Any(q => q is { Kind: "sms", Title: "89990009104" }));
    }

    /// <summary>
    /// Static check: no page is shown and no server is called.
    /// </summary>
    [Fact]
    public void ViewsBindWhatTheirViewModelsHave()
    {
        // Every Page type whose namespace has one of these page folders.
        foreach (var view in typeof(HomePage).Assembly.GetTypes()
                     .Where(t => Regex.IsMatch(t.Namespace ?? "", @"\.Pages\.(MasterContact|MasterSelect|MasterAppointment|Client)") && t.IsSubclassOf(typeof(Page)))
                     .Select(Screen.View))
        {
            foreach (var element in view.Descendants())
            {
                // Every element needs an x:DataType on itself or an ancestor, or DataType throws.
                var type = Screen.DataType(element);
                // Attributes with Source= bind to something else and are skipped. The rest count
                // only when they start with {Binding Name} or {Binding Path=Name}, and only the
                // first path segment is checked.
                foreach (var binding in element.Attributes().Where(a => !a.Value.Contains("Source="))
                             .Select(a => Regex.Match(a.Value, @"^\{Binding (?:Path=)?(\w+)")).Where(m => m.Success))
                    Assert.True(type.GetProperty(binding.Groups[1].Value) != null, $"{view.Root!.Attribute(Screen.X + "Class")!.Value}: {binding.Value} on {type.Name}");
            }
        }
    }
}
