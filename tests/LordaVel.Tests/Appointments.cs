/*
 * Drives the app's view models end to end against the running server: each test opens the master
 * app, seeds data through the API or the screens, presses commands by name and waits until pages
 * and lists reach the expected state. Offer seeds a category, group and service for a device, and
 * OtherMaster sets up a second master on its own device with a free slot. The class is in the
 * "App" collection, so its tests share the Phone fixture and do not run in parallel with the rest
 * of that collection. Each test works on its own day offset from Day, so one test's slots and
 * bookings stay out of another's day lists.
 */
using Beauty;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.Pages.ClientAppointmentConfirmation;
using LordaVel.Infrastructure.Base.Pages.ClientAppointmentEdit;
using LordaVel.Infrastructure.Base.Pages.ClientCategoryList;
using LordaVel.Infrastructure.Base.Pages.ClientGroupList;
using LordaVel.Infrastructure.Base.Pages.ClientMasterDetails;
using LordaVel.Infrastructure.Base.Pages.ClientMastersList;
using LordaVel.Infrastructure.Base.Pages.ClientSelectionPath;
using LordaVel.Infrastructure.Base.Pages.ClientServiceList4Master;
using LordaVel.Infrastructure.Base.Pages.ClientSlotList;
using LordaVel.Infrastructure.Base.Pages.MasterAppointmentConfirmation;
using LordaVel.Infrastructure.Base.Pages.MasterAppointmentEdit;
using LordaVel.Infrastructure.Base.Pages.MasterContactEdit;
using LordaVel.Infrastructure.Base.Pages.MasterContactList;
using LordaVel.Infrastructure.Base.Pages.MasterSelectServiceList;
using LordaVel.Infrastructure.Base.Pages.MasterSelectSlotList;
using Maui.Stub;

/// <summary>Appointments (issue 10): a master books, moves and cancels; a client books and sees it; each on days of its own.</summary>
[Collection("App")]
public class Appointments(Phone phone)
{
    /// <summary>
    /// All four tests take their days from this fixed day: the day itself and the next three.
    /// </summary>
    private static readonly DateTime Day = new(2032, 4, 5);

    /// <summary>A category, group and service of one name that the phone's master offers; the group's id.</summary>
    private async Task<Guid> Offer(string device, string name, float price)
    {
        // Each post is made as the given device, and the id in one reply's Data feeds the next
        // post, so the three must run in this order.
        var category = (await phone.Post<Mobile_Category_Create_Result>("/api/category/create", new Mobile_Category_Create_Model { Name = name }, device)).Data!.Id;
        var group = (await phone.Post<Mobile_Group_Create_Result>("/api/group/create", new Mobile_Group_Create_Model { CategoryId = category, Name = name }, device)).Data!.Id!.Value;
        // Every service made here lasts 90 minutes, which the pages format as 1 ч 30 мин.
        await phone.Post<Mobile_Service_Create_Result>("/api/service/create", new Mobile_Service_Create_Model
        {
            GroupId = group, Name = name, Price = price, Duration = TimeSpan.FromMinutes(90)
        }, device);
        return group;
    }

    /// <summary>Another phone whose user is the master "Лана Брова", offering a service of a group of her own, with a free slot at that time.</summary>
    private async Task<(Guid Master, Guid Group, Guid Slot)> OtherMaster(string device, string number, string service, DateTime slot)
    {
        // A user registered on a device other than the app's is a master separate from the app's
        // own user.
        var master = (await phone.Post<Mobile_User_Create_Result>("/api/user/create", new Mobile_User_Create_Model
        {
            Name = "Лана", Surname = "Брова", PhoneNumber = number, TimeZone = TimeSpan.FromHours(3)
        }, device)).Data!.UserId!.Value;
        await phone.Post<Mobile_Profile_SetMaster_Result>("/api/profile/set/master", new Mobile_Profile_SetMaster_Model { IsMaster = true }, device);
        var group = await Offer(device, service, 2500);
        // The slot is active and two hours long, starting at the given time.
        var created = await phone.Post<Mobile_Slot_Create_Result>("/api/slot/create", new Mobile_Slot_Create_Model
        {
            DateStart = slot, DateEnd = slot.AddHours(2), Active = true
        }, device);
        return (master, group, created.Data!.Id!.Value);
    }

    [Fact]
    public async Task MasterBooksANewClientFromHome()
    {
        await using var app = await MasterApp.Open(phone, profile => profile.RefreshCommand);
        // Offering on PhoneHost.AndroidId makes the service one of the app master's own, so it
        // appears in the selection list below.
        await Offer(PhoneHost.AndroidId, "Ламинирование", 1200);
        var home = await Screen.Home(app, "Создать встречу");
        var services = await app.Shown<MasterSelectServiceListViewModel>();
        // Counts CanExecuteChanged to check that selecting a service makes Continue be
        // re-evaluated.
        var continues = 0;
        services.ContinueCommand.CanExecuteChanged += (_, _) => continues++;
        services.Collection.First(s => s.Name == "Ламинирование").IsSelected = true;
        Assert.True(continues > 0);
        // One service of 90 minutes at 1200 gives these totals.
        Assert.Equal(("1 ч 30 мин", "1200 ₽"), (services.FormatTotalTime, services.FormatTotalPrice));
        Assert.True(Screen.Press("ContinueCommand"));
        var slots = await app.Shown<MasterSelectSlotListViewModel>();
        slots.SelectedDate = Day;
        // Choosing a new slot instead of an existing one makes the confirmation page show both the
        // new-client and new-slot fields.
        Assert.True(Screen.Press("CreateNewSlotCommand"));
        var confirm = await app.Shown<MasterAppointmentConfirmationViewModel>();
        Assert.True(confirm is { ShowNewClient: true, ShowNewSlot: true });

        // no start time, then a bad phone: the button is off, nothing is posted
        confirm.Alias = "дина";
        // The phone is valid but no start time is set, so Confirm cannot run.
        confirm.PhoneNumber = "89990009201";
        Assert.False(Screen.Press("ConfirmAppointmentCommand"));
        confirm.StartTime = TimeSpan.FromHours(12.5);
        // Now a start time is set but the phone is a digit short, so Confirm is still off.
        confirm.PhoneNumber = "8999000920";
        Assert.False(Screen.Press("ConfirmAppointmentCommand"));
        // The same eleven-digit number written with a country code, spaces and dashes is accepted.
        confirm.PhoneNumber = "+7 999 000-92-01";
        Assert.True(Screen.Press("ConfirmAppointmentCommand"));
        // The alias was typed in lower case, and home lists it capitalised, at 12:30, for 90
        // minutes and 1200.
        await MasterApp.Back(home, () => home.PendingAppointments.Any(a => a is { UserName: "Дина", Price: 1200 }
                                                                         && a.DateStart == Day.AddHours(12.5) && a.Duration == TimeSpan.FromMinutes(90)));

        // from the new contact's "+": the master's own services again
        home.HomeTiles.First(t => t.Title == "Мои клиенты").Command!.Execute(null);
        var contacts = await app.Shown<MasterContactListPageViewModel>();
        // The contact list fills asynchronously, so the test polls until the new contact appears.
        await Phone.Until(() => contacts.Collection.Any(c => c.Alias == "Дина"));
        Screen.Press("SelectedItemCommand", contacts.Collection.First(c => c.Alias == "Дина"));
        await app.Shown<MasterContactEditPageViewModel>();
        // Creating an appointment from a contact leads back to the master's own service selection.
        Screen.Press("CreateAppointmentCommand");
        Assert.Contains((await app.Shown<MasterSelectServiceListViewModel>()).Collection, s => s.Name == "Ламинирование");
    }

    [Fact]
    public async Task MasterMovesWithinTheNeighboursAndCancels()
    {
        await using var app = await MasterApp.Open(phone, profile => profile.RefreshCommand);
        var day = Day.AddDays(1);
        // One-hour slots at 8, 10 and 12. The booking goes in the 10:00 slot, so its neighbours
        // end at 9:00 and start at 12:00.
        var slots = new Dictionary<int, Guid?>();
        foreach (var hour in new[] { 8, 10, 12 })
            slots[hour] = (await app.Post<Mobile_Slot_Create_Result>("/api/slot/create", new Mobile_Slot_Create_Model
            {
                DateStart = day.AddHours(hour), DateEnd = day.AddHours(hour + 1), Active = true
            })).Id;
        // Booked directly through the API into the 10:00 slot, for a new client given by alias and
        // phone.
        var cart = (await app.Post<Mobile_BookingCart_Create_Result>("/api/bookingcart/create/4/master", new Mobile_BookingCart_Create_Model
        {
            SlotId = slots[10], Alias = "Ева", Phone = "89990009202", ServiceIds = []
        })).BookingCartId;
        var home = await Screen.Home(app);
        await Phone.Until(() => home.PendingAppointments.Any(a => a.BookingCartId == cart));
        Screen.Press("NavigateToAppointmentEditCommand", home.PendingAppointments.First(a => a.BookingCartId == cart));
        var edit = await app.Shown<MasterAppointmentEditViewModel>();
        await Phone.Until(() => edit.ClientName == "Ева");
        // Two 5-minute steps move the start to 10:10, which home shows after saving.
        Screen.Press("IncreaseTime5MinCommand");
        Screen.Press("IncreaseTime5MinCommand");
        Assert.True(Screen.Press("SaveChangesCommand"));
        await MasterApp.Back(home, () => home.PendingAppointments.Any(a => a.BookingCartId == cart && a.DateStart == day.AddHours(10).AddMinutes(10)));

        // an hour long, between the slots ending at 9:00 and starting at 12:00
        Screen.Press("NavigateToAppointmentEditCommand", home.PendingAppointments.First(a => a.BookingCartId == cart));
        edit = await app.Shown<MasterAppointmentEditViewModel>();
        // The loop presses until Press returns false, at most 30 times. An hour-long booking can
        // start no later than 11:00, so that it ends where the 12:00 slot begins.
        for (var i = 0; i < 30 && Screen.Press("IncreaseTime5MinCommand"); i++) { }
        Assert.Equal(day.AddHours(11), edit.DateStart);
        // Going down, it stops at 9:00, the end of the 8:00 slot.
        for (var i = 0; i < 30 && Screen.Press("DecreaseTime5MinCommand"); i++) { }
        Assert.Equal(day.AddHours(9), edit.DateStart);
        // "another slot" moves this booking to the slot at 12:00
        Assert.True(Screen.Press("ChooseDifferentSlotCommand"));
        var other = await app.Shown<MasterSelectSlotListViewModel>();
        other.SelectedDate = day;
        // All three of the day's slots are listed, the booked one included.
        await Phone.Until(() => other.Collection.Count == 3);
        Screen.Press("SelectedItemCommand", other.Collection.First(s => s.SlotId == slots[12]));
        // Once the page is back at 12:00, there is no time delta and the start can move earlier
        // again.
        await MasterApp.Back(edit, () => edit.DateStart == day.AddHours(12) && edit.CanDecreaseTime && edit.FormatTimeDelta == "");
        var booked = await app.Post<Mobile_Slot_List_Result[]>("/api/slot/list/4/master", new Mobile_Slot_List_Model { Date = day });
        // Only the 12:00 slot is booked now, so the move released the 10:00 slot.
        Assert.Equal([slots[12]], booked.Where(s => s.IsBooking == true).Select(s => s.SlotId));

        // The answer is set before pressing cancel so that the yes reply is given to the
        // confirmation question.
        app.Answer = "Да";
        Screen.Press("CancelAppointmentCommand");
        await MasterApp.Back(home, () => home.PendingAppointments.All(a => a.BookingCartId != cart));
    }

    [Fact]
    public async Task ClientBooksAMastersFreeSlot()
    {
        await using var app = await MasterApp.Open(phone, profile => profile.RefreshCommand);
        var day = Day.AddDays(2);
        // The other master offers a service in a category of its own at 14:00 of this day; the
        // app's master offers a different one.
        var (master, _, _) = await OtherMaster("test-master-book", "89990009301", "Ресницы", day.AddHours(14));
        await Offer(PhoneHost.AndroidId, "Педикюр", 900);
        await Screen.Home(app, "Выбрать услуги");
        var categories = await app.Shown<ClientCategoryListViewModel>();
        Screen.Press("SelectedItemCommand", categories.Collection.First(c => c.Name == "Ресницы"));
        var groups = await app.Shown<ClientGroupListViewModel>();
        Screen.Press("SelectedItemCommand", groups.Collection[0]);
        // the masters of this group only
        var masters = await app.Shown<ClientMastersListViewModel>();
        // Only the other master is listed for that group, not the app's own master, whose service
        // is in another category.
        Assert.Equal([master], masters.Collection.Select(m => m.MasterId));
        Screen.Press("SelectedItemCommand", masters.Collection[0]);
        var details = await app.Shown<ClientMasterDetailsViewModel>();
        Assert.Equal("Лана Брова", details.MasterName);
        Screen.Press("NavigateToServicesCommand");
        var services = await app.Shown<ClientServiceList4MasterViewModel>();
        services.Collection[0].IsSelected = true;
        Assert.Equal(("1 ч 30 мин", "2500 ₽"), (services.FormatTotalTime, services.FormatTotalPrice));
        Screen.Press("ContinueCommand");
        var slots = await app.Shown<ClientSlotListPageViewModel>();
        slots.SelectedDate = day;
        // Slots load after the date changes; the one free slot is the other master's slot at
        // 14:00.
        await Phone.Until(() => slots.Collection.Count == 1);
        Screen.Press("SelectedItemCommand", slots.Collection[0]);
        var confirm = await app.Shown<ClientAppointmentConfirmationViewModel>();
        Assert.Equal(("Лана Брова", "Ресницы", "2500 ₽"), (confirm.MasterName, confirm.ServiceName, confirm.TotalPrice));
        Assert.True(Screen.Press("ConfirmCommand"));
        // the slot is taken, and the booking is the client's
        await MasterApp.Back(slots, () => slots.Collection.Count == 0);
        // Filtered by the master's id, the home list shows the app's user as the client: IsMaster
        // is false and UserName is the master's name and surname.
        var booked = await app.Post<Mobile_BookingCart_List_Result[]>("/api/bookingcart/list/4/home", new Mobile_BookingCart_List_Model { UserId = master });
        Assert.Contains(booked, b => b is { IsMaster: false, ServiceName: "Ресницы", Price: 2500, UserName: "Лана Брова" }
                                     && b.DateStart == day.AddHours(14) && b.Duration == TimeSpan.FromMinutes(90));
    }

    [Fact]
    public async Task ClientSeesTheAppointmentAndChoosesByGroup()
    {
        await using var app = await MasterApp.Open(phone, profile => profile.RefreshCommand);
        var (master, group, slot) = await OtherMaster("test-master-seen", "89990009302", "Брови", Day.AddDays(3).AddHours(9));
        // Books through the API as the app's user, into the other master's slot, with every
        // service that master offers.
        var cart = (await app.Post<Mobile_BookingCart_Create_Result>("/api/bookingcart/create/4/service", new Mobile_BookingCart_Create_Model
        {
            MasterId = master, SlotId = slot, ServiceIds = (await app.Post<Mobile_Service_List4Service_Result[]>("/api/service/list/4/service",
                new Mobile_Service_List4Service_Model { MasterId = master })).Select(s => s.ServiceId).ToArray()
        })).BookingCartId;
        var home = await Screen.Home(app);
        await Phone.Until(() => home.PendingAppointments.Any(a => a.BookingCartId == cart));
        Screen.Press("NavigateToAppointmentEditCommand", home.PendingAppointments.First(a => a.BookingCartId == cart));
        var appointment = await app.Shown<ClientAppointmentEditViewModel>();
        // The services load asynchronously, so the test waits for the one service before checking
        // it.
        await Phone.Until(() => appointment.Services.Count == 1);
        Assert.Equal(("Брови", "2500 ₽"), (appointment.Services[0].Name, appointment.FormatServiceTotalPrice));
        await NavigationService.Instance.NavigateBack();

        // Opens the selection-path page directly with a GroupId, so the masters list that follows
        // is filtered to that group.
        await NavigationService.Instance.NavigateTo("ClientSelectionPathPage", new Dictionary<string, object> { ["GroupId"] = group });
        await app.Shown<ClientSelectionPathViewModel>();
        Screen.Press("NavigateToMastersListCommand");
        var masters = await app.Shown<ClientMastersListViewModel>();
        Assert.Equal([master], masters.Collection.Select(m => m.MasterId));
    }
}
