/*
 * Drives the app end to end through its home, registration, profile and about screens, each test
 * against the server, database and app that the Phone fixture shares across the collection.
 * NewPhone gives a test a fresh device id the server has never seen and a scripted answer to every
 * prompt. Its DisposeAsync puts the fixture's id, network state and prompt handler back and
 * restarts at Home. A test constructs NewPhone, may register through the server, calls Start, then
 * waits with Shown for the view model of the page expected next. Db reads the server's rows for a
 * device, to check what the app sent.
 */
using Beauty;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.Pages.ClientAppointmentEdit;
using LordaVel.Infrastructure.Base.Pages.HomeAbout;
using LordaVel.Infrastructure.Base.Pages.Home;
using LordaVel.Infrastructure.Base.Pages.MasterAppointmentEdit;
using LordaVel.Infrastructure.Base.Pages.MasterCategoryList;
using LordaVel.Infrastructure.Base.Pages.MasterContactList;
using LordaVel.Infrastructure.Base.Pages.MasterSelectServiceList;
using LordaVel.Infrastructure.Base.Pages.MasterSlotList;
using LordaVel.Infrastructure.Base.Pages.Profile;
using LordaVel.Infrastructure.Base.Pages.Registration;
using LordaVel.Infrastructure.Base.Pages.Start;
using LordaVel.Services;
using Maui.Stub;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Npgsql;

/// <summary>
/// The app on a new phone (its own ANDROID_ID) that answers with the first of Answers its question offers; on Dispose the
/// phone is the fixture's again and the app starts over from Home.
/// </summary>
sealed class NewPhone : IAsyncDisposable
{
    /// <summary>
    /// The fixture's device id, saved at construction so DisposeAsync can restore it for later
    /// tests in the collection.
    /// </summary>
    readonly string _before = PhoneHost.AndroidId;
    readonly Phone _phone;
    /// <summary>
    /// "home-" followed by 32 hex digits is cut to 16 characters, keeping the prefix and 11 hex
    /// digits, so each test starts as a phone unknown to the server.
    /// </summary>
    public readonly string Device = $"home-{Guid.NewGuid():N}"[..16];
    /// <summary>
    /// Answers are tried in their own order: the first entry that the prompt offers as a button is
    /// chosen, and null is returned when none is offered.
    /// </summary>
    public string[] Answers = [];

    public NewPhone(Phone phone)
    {
        _phone = phone;
        PhoneHost.AndroidId = Device;
        // Every prompt the app raises is also queued in the fixture's Asked, so tests can assert
        // on toasts, links, notifications and permission requests.
        PhoneHost.Handler = request =>
        {
            phone.Asked.Enqueue(request);
            // Answers is read at each prompt rather than captured here, so a test may change it
            // after construction, as the permission test does.
            return Task.FromResult(Answers.FirstOrDefault(request.Buttons.Contains));
        };
    }

    /// <summary>Registers this phone's user through the server, as the app does.</summary>
    public async Task<Guid> Register(string phoneNumber, string device = "") =>
        (await _phone.Post<Mobile_User_Create_Result>("/api/user/create", new Mobile_User_Create_Model
        {
            Name = "Вера", Surname = "Домашняя", PhoneNumber = phoneNumber, TimeZone = TimeSpan.FromHours(3)
        }, device == "" ? Device : device)).Data!.UserId!.Value;

    /// <summary>The app opens its first page, as at its start.</summary>
    public static Task Start() => NavigationService.Instance.NavigateToRoot("HomePage");

    /// <summary>
    /// A Shell route prefixed with // is absolute, so this switches to the named tab instead of
    /// pushing a page; it runs on the main thread because Shell navigation is UI work.
    /// </summary>
    public static Task Tab(string route) => MainThread.InvokeOnMainThreadAsync(() => Shell.Current!.GoToAsync("//" + route));

    public static async Task<T> Shown<T>()
    {
        // Phone.Until gives up with a TimeoutException after about 300 polls 100 ms apart, so a
        // page that never appears fails the test instead of hanging it.
        await Phone.Until(() => PhoneHost.VisiblePage?.BindingContext is T);
        return (T)PhoneHost.VisiblePage!.BindingContext!;
    }

    /// <summary>A value from the test run's database (the Phone fixture's).</summary>
    public static async Task<object?> Db(string sql, string device)
    {
        // Same connection defaults and the same per-process database name that the fixture builds,
        // so this reads the very database the server under test writes to.
        var pg = Environment.GetEnvironmentVariable("LORDAVEL_PG") ?? "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
        await using var connection = new NpgsqlConnection($"{pg};Database=lordavel_test_app_{Environment.ProcessId}");
        await connection.OpenAsync();
        // The query must use the @code parameter, which is bound to the device id; only the first
        // column of the first row comes back, or null when no row matches.
        return await new NpgsqlCommand(sql, connection) { Parameters = { new("code", device) } }.ExecuteScalarAsync();
    }

    public async ValueTask DisposeAsync()
    {
        // The fixture's state is restored before Start; otherwise Home would run again under this
        // test's device id and its scripted answers.
        PhoneHost.AndroidId = _before;
        PhoneHost.NetworkAccess = NetworkAccess.Internet;
        // The fixture's own handler records each prompt and declines it with null.
        PhoneHost.Handler = request => { _phone.Asked.Enqueue(request); return Task.FromResult<string?>(null); };
        await Start();
        // Either end state is accepted: Registration when the fixture's phone is still
        // unregistered, or Home with its tiles loaded when it is registered.
        await Phone.Until(() => PhoneHost.VisiblePage is RegistrationPage
                                || PhoneHost.VisiblePage?.BindingContext is HomePageViewModel { HomeTiles.Count: > 0 });
    }
}

/// <summary>Home, registration, profile, about and offline screens (issue 6).</summary>
[Collection("App")]
public class Home(Phone phone)
{
    /// <summary>
    /// Starts with no network so Home shows the offline page; once Internet is back, the retry
    /// continues to Registration because this device id is unknown to the server.
    /// </summary>
    [Fact]
    public async Task FirstRunOfflineThenRegistration()
    {
        await using var app = new NewPhone(phone);
        PhoneHost.NetworkAccess = NetworkAccess.None;
        await NewPhone.Start();
        await NewPhone.Shown<OfflinePageViewModel>();
        PhoneHost.NetworkAccess = NetworkAccess.Internet;
        Screen.Press("RetryConnectionCommand");

        // back on Home, the server does not know this phone: Registration
        var registration = await NewPhone.Shown<RegistrationViewModel>();
        // Lower-case input checks that the name and surname reach the database capitalized.
        registration.Name = "анна";
        registration.Surname = "иванова";
        // The database keeps this number with the leading +7 turned into 8 and every space,
        // bracket and hyphen dropped.
        registration.PhoneNumber = "+7 (999) 000-60-01";
        Screen.Press("SelectFemaleGenderCommand");
        Assert.True(Screen.Press("SaveCommand"));
        // A stack of one means Home replaced Registration as the root instead of being pushed on
        // top of it.
        await Phone.Until(() => PhoneHost.VisiblePage is HomePage && Shell.Current!.Navigation.NavigationStack.Count == 1);
        // concat_ws joins the columns with '|', and PostgreSQL renders a boolean as t or f, so the
        // f expected below is the chosen female gender stored as male = false.
        var user = "select concat_ws('|', u.name, u.surname, u.phone, u.male, u.time_zone) from beauty.users u join beauty.devices d on d.user_id = u.id where d.code = @code";
        // The expected zone is whatever the app itself reports on this machine, so the assertion
        // holds wherever the test runs.
        var zone = phone.App.Services.GetRequiredService<TimeZoneService>().GetCurrentTimeZoneOffset();
        Assert.Equal($"Анна|Иванова|89990006001|f|{zone}", await NewPhone.Db(user, app.Device));
    }

    /// <summary>
    /// Checks that the form normalizes its input and that Save neither posts nor creates a device
    /// row while any field is invalid.
    /// </summary>
    [Fact]
    public async Task RegistrationPostsNothingUntilItsFieldsAreValid()
    {
        await using var app = new NewPhone(phone);
        await NewPhone.Start();
        var registration = await NewPhone.Shown<RegistrationViewModel>();
        registration.Name = "олег ";
        registration.Surname = "петров";
        // Each name is capitalized and its trailing space trimmed as soon as it is typed, before
        // anything is saved.
        Assert.Equal(("Олег", "Петров"), (registration.Name, registration.Surname));
        // Both numbers stay invalid after normalization: the +7 form becomes 8 but has only 9
        // digits, and the 11-digit number with a bare leading 7 is kept as typed yet still not
        // accepted.
        foreach (var (typed, kept) in new[] { ("+7 999 000 60", "899900060"), ("7 (999) 000-60-02", "79990006002") })
        {
            registration.PhoneNumber = typed;
            Assert.Equal(kept, registration.PhoneNumber);
            // the Save button is off: nothing is posted
            phone.Log.Clear();
            Assert.False(Screen.Press("SaveCommand"));
            Assert.DoesNotContain(phone.Log, line => line.Contains("/api/user/create"));
        }
        // a gender chosen while the app has no text colour of its own: the default colour
        Application.Current!.Resources.Remove("TextPrimary", out var primary);
        // TextPrimary is missing only during this press and is put back in finally, because
        // Application.Current and its resources are shared by the whole collection.
        try { Screen.Press("SelectFemaleGenderCommand"); }
        finally { Application.Current.Resources["TextPrimary"] = primary!; }
        // Female is selected, so the unselected male button falls back to black when the app
        // defines no text colour.
        Assert.Equal(Microsoft.Maui.Graphics.Colors.Black, registration.MaleTextColor);
        // A number with a leading 8 and spaces is accepted and makes every field valid; emptying
        // the name afterwards must turn Save off again.
        registration.PhoneNumber = "8 999 000 60 02";
        Assert.True(registration.CanSave);
        registration.Name = "";
        Assert.False(Screen.Press("SaveCommand"));
        // No device row for this id shows that no create request reached the server.
        Assert.Equal(false, await NewPhone.Db("select exists (select 1 from beauty.devices where code = @code)", app.Device));
    }

    /// <summary>
    /// A device already registered through the server skips Registration. Its tiles and pending
    /// appointments change once it becomes a master and bookings exist on both sides.
    /// </summary>
    [Fact]
    public async Task HomeShowsTilesAndAppointmentsOfAKnownDevice()
    {
        await using var app = new NewPhone(phone);
        var me = await app.Register("89990006101");
        await NewPhone.Start();
        var home = await NewPhone.Shown<HomePageViewModel>();
        // a client: no master's tiles
        await Phone.Until(() => home.HomeTiles.Count == 4 && !home.IsRefreshing);

        // now a master with a booking of a new client, and the client of another master's booking
        var master = "home-master-" + app.Device[5..];
        await app.Register("89990006102", master);
        await phone.Post<Mobile_Profile_SetMaster_Result>("/api/profile/set/master", new Mobile_Profile_SetMaster_Model { IsMaster = true }, master);
        // This phone becomes a master too, so it can book the new client below; as a master its
        // home grows from 4 tiles to 6.
        await phone.Post<Mobile_Profile_SetMaster_Result>("/api/profile/set/master", new Mobile_Profile_SetMaster_Model { IsMaster = true }, app.Device);
        // Booked by this phone, as master, for a client known only by phone number and alias.
        await phone.Post<Mobile_BookingCart_Create_Result>("/api/bookingcart/create/4/master", new Mobile_BookingCart_Create_Model
        {
            Phone = "89990006103", Alias = "Клиентка", DateStart = new DateTime(2031, 6, 2, 10, 0, 0), Duration = TimeSpan.FromHours(1), ServiceIds = []
        }, app.Device);
        // Booked by the other master with this phone's user as the client, for two hours, which
        // the client page shows below as its total time.
        await phone.Post<Mobile_BookingCart_Create_Result>("/api/bookingcart/create/4/master", new Mobile_BookingCart_Create_Model
        {
            UserId = me, DateStart = new DateTime(2031, 6, 1, 12, 0, 0), Duration = TimeSpan.FromHours(2), ServiceIds = []
        }, master);
        // These changes were made on the server only, so the home is reloaded with its Refresh
        // command before waiting for 6 tiles and 2 appointments.
        Assert.True(Screen.Press("RefreshCommand"));
        await Phone.Until(() => home.HomeTiles.Count == 6 && home.PendingAppointments.Count == 2);
        Assert.Equal(["Выбрать услуги", "Акции и скидки", "Мои клиенты", "Создать встречу", "Мои записи", "О приложении"], home.HomeTiles.Select(t => t.Title));

        // an appointment opens the page of its side, with its booking
        Screen.Press("NavigateToAppointmentEditCommand", home.PendingAppointments.Single(a => a.IsMaster));
        // IsMaster selects the side: the appointment this phone made as master opens the master's
        // edit page, loaded with the client's alias.
        var edit = await NewPhone.Shown<MasterAppointmentEditViewModel>();
        await Phone.Until(() => edit.ClientName == "Клиентка");
        await NavigationService.Instance.NavigateBack();
        Screen.Press("NavigateToAppointmentEditCommand", home.PendingAppointments.Single(a => !a.IsMaster));
        var booked = await NewPhone.Shown<ClientAppointmentEditViewModel>();
        await Phone.Until(() => booked.FormatServiceTotalTime == "2 ч 0 мин");
        await NavigationService.Instance.NavigateBack();

        // a tile opens its page with its parameters
        home.HomeTiles.Single(t => t.Title == "Создать встречу").Command!.Execute(null);
        // The create tile leads to the service picker first.
        await NewPhone.Shown<MasterSelectServiceListViewModel>();
    }

    /// <summary>
    /// Turns master status on and off from the Profile tab, opens each master-only page, checks
    /// that the server agrees the status is off again, and logs out.
    /// </summary>
    [Fact]
    public async Task ProfileBecomesAndStopsBeingAMasterAndLogsOut()
    {
        await using var app = new NewPhone(phone);
        await app.Register("89990006201");
        await NewPhone.Start();
        await NewPhone.Shown<HomePageViewModel>();
        await NewPhone.Tab("Profile");
        var profile = await NewPhone.Shown<ProfilePageViewModel>();
        // the tab's page shows what it showed last until it has loaded this phone's user, a client
        await Phone.Until(() => !profile.IsMasterStatus && !profile.IsLoading);

        // Until repeats the press until it reports success, so a command that is not yet available
        // while the page loads does not fail the test.
        await Phone.Until(() => Screen.Press("BecomeMasterCommand"));
        await Phone.Until(() => profile.IsMasterStatus && profile.MasterButtonText == "👩‍💼 Вернуться в режим клиента");
        // The toast reaches the test through the prompt handler, which queues every request in
        // Asked.
        Assert.Contains(phone.Asked, q => q is { Kind: "toast", Message: "Статус мастера успешно обновлен." });
        // Each master button must open its own page, and going back returns to Profile for the
        // next one.
        foreach (var (command, page) in new[] { ("MasterSlotListCommand", typeof(MasterSlotListPage)),
                     ("ServicesSetupCommand", typeof(MasterCategoryListPage)), ("ContactsCommand", typeof(MasterContactListPage)) })
        {
            Screen.Press(command);
            await Phone.Until(() => PhoneHost.VisiblePage?.GetType() == page);
            await NavigationService.Instance.NavigateBack();
        }
        await Phone.Until(() => Screen.Press("BecomeMasterCommand"));
        await Phone.Until(() => !profile.IsMasterStatus && !profile.IsLoading);
        // Asked directly as this device, the server must agree that master status is off again.
        Assert.False((await phone.Post<Mobile_Profile_GetMaster_Result>("/api/profile/get/master", null, app.Device)).Data!.IsMaster);

        await Phone.Until(() => Screen.Press("LogoutCommand"));
        // After logout the app shows Registration, as it does for a new phone.
        await NewPhone.Shown<RegistrationViewModel>();
    }

    [Fact]
    public async Task AboutOpensTheChosenLink()
    {
        // The first answer picks the contact option from the developer contact prompt, and the
        // second confirms opening it; a prompt offering neither gets null.
        await using var app = new NewPhone(phone) { Answers = ["📱 Telegram (@example_dev)", "Open"] };
        await app.Register("89990006301");
        await NewPhone.Start();
        var home = await NewPhone.Shown<HomePageViewModel>();
        // Four tiles means the client's home has finished loading, so the About tile exists.
        await Phone.Until(() => home.HomeTiles.Count == 4);
        home.HomeTiles.Single(t => t.Title == "О приложении").Command!.Execute(null);
        await NewPhone.Shown<HomeAboutViewModel>();
        Screen.Press("ContactDeveloperCommand");
        // Opening a link reaches the prompt handler as a request of kind link that carries the
        // address.
        await Phone.Until(() => phone.Asked.Any(q => q is { Kind: "link", Message: "https://t.me/example_dev" }));
    }
}
