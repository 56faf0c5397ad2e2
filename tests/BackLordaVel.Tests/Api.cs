// One test per group of endpoints a screen uses: it posts what the app posts and reads what the app reads.

public class Api(Server server) : IClassFixture<Server>
{
    /// <summary>
    /// Tomorrow at midnight with no DateTimeKind, so offsets such as Day.AddHours(9) mean 09:00
    /// tomorrow; the slot and cart tests compare the dates they read back with these same values.
    /// </summary>
    private static readonly DateTime Day = DateTime.SpecifyKind(DateTime.Today.AddDays(1), DateTimeKind.Unspecified);

    /// <summary>
    /// Sends through the shared fixture as the given device and requires exactly one result with
    /// code 2 before returning Data, so a failing call stops the test here rather than at a later
    /// null. Calls that are expected to fail use server.Post directly, because this helper would
    /// reject their code 0.
    /// </summary>
    private async Task<T> Post<T>(string path, object? body, string device)
    {
        var reply = await server.Post<T>(path, body, device);
        Assert.Equal(2, Assert.Single(reply.Results).Code);
        return reply.Data!;
    }

    /// <summary>
    /// Creates a user on the device and, when master is true, marks them as a master. IClassFixture
    /// shares one Server across every test in the class, so each test passes its own device name
    /// and phone number to keep its data apart from the others'.
    /// </summary>
    private async Task<Guid> Register(string device, string phone, bool master = false, string name = "Анна")
    {
        var user = await Post<Mobile_User_Create_Result>("/api/user/create", new Mobile_User_Create_Model
        {
            Name = name, Surname = "Иванова", Male = false, PhoneNumber = phone, TimeZone = TimeSpan.FromHours(3)
        }, device);
        if (master) await Post<Mobile_Profile_SetMaster_Result>("/api/profile/set/master", new Mobile_Profile_SetMaster_Model { IsMaster = true }, device);
        return user.UserId!.Value;
    }

    /// <summary>
    /// Builds the chain category → group → service, feeding each created id into the next request,
    /// and returns all three ids. The service costs 1500 and lasts one hour; the booking tests
    /// later read these numbers back.
    /// </summary>
    private async Task<(Guid Category, Guid Group, Guid Service)> Catalogue(string device)
    {
        var category = await Post<Mobile_Category_Create_Result>("/api/category/create", new Mobile_Category_Create_Model { Name = "Волосы" }, device);
        var group = await Post<Mobile_Group_Create_Result>("/api/group/create", new Mobile_Group_Create_Model { CategoryId = category.Id, Name = "Стрижки" }, device);
        var service = await Post<Mobile_Service_Create_Result>("/api/service/create", new Mobile_Service_Create_Model
        {
            GroupId = group.Id, Name = "Стрижка", Price = 1500, Duration = TimeSpan.FromHours(1), Active = true
        }, device);
        // The service's result names its id ServiceId, while the category's and the group's call
        // it Id.
        return (category.Id!.Value, group.Id!.Value, service.ServiceId!.Value);
    }

    [Fact]
    public async Task RegistrationAndDeviceCheck()
    {
        // A device the server has never seen is neither known nor bound to a user.
        var check = await Post<Mobile_Device_Exists_Result>("/api/device/check", null, "reg");
        // Exists and UserBind both turn true once the user is created.
        Assert.Equal((false, false), (check.Exists!.Value, check.UserBind!.Value));
        // the device is the header's, whatever the body says
        var user = await Post<Mobile_User_Create_Result>("/api/user/create", new Mobile_User_Create_Model
        {
            DeviceId = "someone-else", Name = "Анна", Surname = "Иванова", Male = false, PhoneNumber = "89990000101", TimeZone = TimeSpan.FromHours(3)
        }, "reg");
        Assert.Equal("reg", user.DeviceId);
        Assert.NotNull(user.UserId);
        check = await Post<Mobile_Device_Exists_Result>("/api/device/check", null, "reg");
        Assert.Equal((true, true), (check.Exists!.Value, check.UserBind!.Value));
    }

    [Fact]
    public async Task Profile()
    {
        // A newly registered user is not a master until set/master is posted.
        await Register("prof", "89990000102");
        Assert.False((await Post<Mobile_Profile_GetMaster_Result>("/api/profile/get/master", new Mobile_Profile_GetMaster_Model(), "prof")).IsMaster);
        Assert.True((await Post<Mobile_Profile_SetMaster_Result>("/api/profile/set/master", new Mobile_Profile_SetMaster_Model { IsMaster = true }, "prof")).Success);
        Assert.True((await Post<Mobile_Profile_GetMaster_Result>("/api/profile/get/master", new Mobile_Profile_GetMaster_Model(), "prof")).IsMaster);
    }

    [Fact]
    public async Task Categories()
    {
        await Register("cat", "89990000103", master: true);
        var id = (await Post<Mobile_Category_Create_Result>("/api/category/create", new Mobile_Category_Create_Model { Name = "Ногти" }, "cat")).Id;
        // The list has only the category just made, so categories are listed for the calling
        // master alone.
        Assert.Equal(id, Assert.Single(await Post<Mobile_Category_List_Result[]>("/api/category/list", new Mobile_Category_List_Model(), "cat")).CategoryId);
        Assert.Equal(id, (await Post<Mobile_Category_Update_Result>("/api/category/update", new Mobile_Category_Update_Model { CategoryId = id, Name = "Маникюр", Description = "Руки" }, "cat")).Id);
        var read = await Post<Mobile_Category_Read_Result>("/api/category/read", new Mobile_Category_Read_Model { CategoryId = id }, "cat");
        Assert.Equal(("Маникюр", "Руки"), (read.Name, read.Description));
        // a client's list: categories with an offered service
        Assert.DoesNotContain(id, (await Post<Mobile_Category_List4Service_Result[]>("/api/category/list/4/service", new Mobile_Category_List4Service_Model(), "cat")).Select(v => v.CategoryId));
        var (offered, _, _) = await Catalogue("cat");
        // Catalogue creates a category with an active service, and that category is now listed for
        // clients.
        Assert.Contains(offered, (await Post<Mobile_Category_List4Service_Result[]>("/api/category/list/4/service", new Mobile_Category_List4Service_Model(), "cat")).Select(v => v.CategoryId!.Value));
        Assert.Equal(id, (await Post<Mobile_Category_Delete_Result>("/api/category/delete", new Mobile_Category_Delete_Model { CategoryId = id }, "cat")).Id);
    }

    [Fact]
    public async Task Groups()
    {
        await Register("grp", "89990000104", master: true);
        // Catalogue's group has a service; the group created next has none, which gives two groups
        // in the plain list and one in the clients' list.
        var (category, offered, _) = await Catalogue("grp");
        var id = (await Post<Mobile_Group_Create_Result>("/api/group/create", new Mobile_Group_Create_Model { CategoryId = category, Name = "Окрашивание" }, "grp")).Id;
        Assert.Equal(2, (await Post<Mobile_Group_List_Result[]>("/api/group/list", new Mobile_Group_List_Model { CategoryId = category }, "grp")).Length);
        Assert.Equal(id, (await Post<Mobile_Group_Update_Result>("/api/group/update", new Mobile_Group_Update_Model { GroupId = id, Name = "Тонирование", Description = "Цвет" }, "grp")).Id);
        var read = await Post<Mobile_Group_Read_Result>("/api/group/read", new Mobile_Group_Read_Model { GroupId = id }, "grp");
        Assert.Equal(("Тонирование", "Цвет"), (read.Name, read.Description));
        var forClients = await Post<Mobile_Group_List4Service_Result[]>("/api/group/list/4/service", new Mobile_Group_List4Service_Model { CategoryId = category }, "grp");
        Assert.Equal(offered, Assert.Single(forClients).GroupId);
        Assert.Equal(id, (await Post<Mobile_Group_Delete_Result>("/api/group/delete", new Mobile_Group_Delete_Model { GroupId = id }, "grp")).Id);
    }

    [Fact]
    public async Task Services()
    {
        var master = await Register("svc", "89990000105", master: true);
        var (_, group, id) = await Catalogue("svc");
        // The group created by Catalogue holds just the one service, and it is active.
        var item = Assert.Single(await Post<Mobile_Service_List_Result[]>("/api/service/list", new Mobile_Service_List_Model { GroupId = group }, "svc"));
        Assert.Equal((id, true), (item.ServiceId!.Value, item.Active!.Value));
        var updated = await Post<Mobile_Service_Update_Result>("/api/service/update", new Mobile_Service_Update_Model
        {
            ServiceId = id, Name = "Стрижка модельная", Information = "С укладкой", Price = 2500, Duration = TimeSpan.FromMinutes(90), Active = true
        }, "svc");
        Assert.Equal(id, updated.ServiceId);
        var read = await Post<Mobile_Service_Read_Result>("/api/service/read", new Mobile_Service_Read_Model { ServiceId = id }, "svc");
        Assert.Equal(("Стрижка модельная", "С укладкой", 2500f, TimeSpan.FromMinutes(90)), (read.Name, read.Information, read.Price!.Value, read.Duration!.Value));
        // a client picks this master's services; the master picking for a booking sends no MasterId and gets their own
        Assert.Equal(id, Assert.Single(await Post<Mobile_Service_List4Service_Result[]>("/api/service/list/4/service", new Mobile_Service_List4Service_Model { MasterId = master }, "cli")).ServiceId);
        Assert.Equal(id, Assert.Single(await Post<Mobile_Service_List4Service_Result[]>("/api/service/list/4/master", new Mobile_Service_List4Service_Model(), "svc")).ServiceId);
        Assert.Equal(id, (await Post<Mobile_Service_Delete_Result>("/api/service/delete", new Mobile_Service_Delete_Model { ServiceId = id }, "svc")).Id);
    }

    [Fact]
    public async Task Slots()
    {
        var master = await Register("slt", "89990000106", master: true);
        // Two slots tomorrow, 09:00–10:00 and 11:00–12:00; the id of the early one is kept for the
        // update, read and delete calls.
        var early = (await Post<Mobile_Slot_Create_Result>("/api/slot/create", new Mobile_Slot_Create_Model { DateStart = Day.AddHours(9), DateEnd = Day.AddHours(10), Active = true }, "slt")).Id;
        await Post<Mobile_Slot_Create_Result>("/api/slot/create", new Mobile_Slot_Create_Model { DateStart = Day.AddHours(11), DateEnd = Day.AddHours(12), Active = true }, "slt");
        // MasterId is Guid.Empty here, yet from the master's device both slots come back.
        Assert.Equal(2, (await Post<Mobile_Slot_List_Result[]>("/api/slot/list", new Mobile_Slot_List_Model { MasterId = Guid.Empty, Date = Day }, "slt")).Length);
        // Moves the early slot to 08:00–09:00 and makes it inactive.
        Assert.Equal(early, (await Post<Mobile_Slot_Update_Result>("/api/slot/update", new Mobile_Slot_Update_Model { SlotId = early, DateStart = Day.AddHours(8), DateEnd = Day.AddHours(9), Active = false }, "slt")).Id);
        var read = await Post<Mobile_Slot_Read4Master_Result>("/api/slot/read", new Mobile_Slot_Read4Master_Model { SlotId = early }, "slt");
        Assert.Equal((Day.AddHours(8), false), (read.DateStart!.Value, read.Active!.Value));
        // Nobody has booked the slot, so it has no client.
        Assert.Null(read.UserId);
        // The master's own list still counts the inactive slot.
        Assert.Equal(2, (await Post<Mobile_Slot_List_Result[]>("/api/slot/list/4/master", new Mobile_Slot_List_Model { Date = Day }, "slt")).Length);

        // Copying tomorrow onto the day after returns the two copies.
        Assert.Equal(2, (await Post<Mobile_Slot_Copy_Result[]>("/api/slot/copy", new Mobile_Slot_Copy_Model { FromDate = Day, ToDate = Day.AddDays(1) }, "slt")).Length);
        // Of the copies, 08:00 inactive and 11:00 active, a client is offered only the 11:00 one,
        // so a copy keeps its slot's Active flag.
        var free = await Post<Mobile_Slot_List4Service_Result[]>("/api/slot/list/4/service", new Mobile_Slot_List4Service_Model { MasterId = master, Date = Day.AddDays(1) }, "cli");
        Assert.Equal(Day.AddDays(1).AddHours(11), Assert.Single(free).DateStart);
        // Clearing the day after removes the two copies; the original early slot is then deleted
        // on its own.
        Assert.Equal(2, (await Post<Mobile_Slot_Clear4Master_Result[]>("/api/slot/clear/4/master", new Mobile_Slot_Clear4Master_Model { MasterId = Guid.Empty, DateStart = Day.AddDays(1) }, "slt")).Length);
        Assert.Equal(early, (await Post<Mobile_Slot_Delete_Result>("/api/slot/delete", new Mobile_Slot_Delete_Model { SlotId = early }, "slt")).Id);
    }

    [Fact]
    public async Task ContactsAndInvitations()
    {
        await Register("con", "89990000107", master: true);
        // 89990000108 belongs to no registered user, so this contact is created from its alias and
        // phone alone.
        Assert.NotNull((await Post<Mobile_Contact_Create4Master_Result>("/api/contact/create/4/master", new Mobile_Contact_Create4Master_Model
        {
            Alias = "Мария", Phone = "89990000108", Male = false, Comment = "Новая"
        }, "con")).Id);
        var contact = Assert.Single(await Post<Mobile_Contact_List4Master_Result[]>("/api/contact/list/4/master", null, "con"));
        Assert.Equal(("Мария", "89990000108"), (contact.Alias, contact.Phone));
        Assert.NotNull((await Post<Mobile_Contact_Update4Master_Result>("/api/contact/update/4/master", new Mobile_Contact_Update4Master_Model
        {
            UserId = contact.UserId, Alias = "Маша", BlackList = false, Comment = "Постоянная"
        }, "con")).Id);
        var read = await Post<Mobile_Contact_Read4Master_Result>("/api/contact/read/4/master", new Mobile_Contact_Read4Master_Model { UserId = contact.UserId }, "con");
        // HasApp is false because no device has registered that phone.
        Assert.Equal(("Маша", "Постоянная", false), (read.Alias, read.Comment, read.HasApp!.Value));

        var coming = await Post<Mobile_Contact_List4Master_Result[]>("/api/contact/list/4/coming", null, "con");
        var phones = coming.Select(v => v.Phone!).ToArray();
        Assert.Equal(["89990000108"], phones);
        // The reply is the number of invitations sent: one for the one phone.
        Assert.Equal(1, await Post<int>("/api/sms/send/invitations", new { PhoneNumbers = phones }, "con"));
        // Per the gateway's outbox format "<phone>\t<text>", exactly one line starts with this
        // phone, and its text carries the app download path.
        var sent = Assert.Single(File.ReadAllLines(server.Outbox), v => v.StartsWith("89990000108\t"));
        Assert.Contains("/api/appupdate/download", sent);
        // a device that is no user's sends none
        Assert.Equal(0, Assert.Single((await server.Post<object>("/api/sms/send/invitations", new { PhoneNumbers = new[] { "89990000199" } }, "nobody")).Results).Code);
        // The failed request wrote nothing to the outbox for that phone.
        Assert.DoesNotContain(File.ReadAllLines(server.Outbox), v => v.StartsWith("89990000199\t"));
    }

    [Fact]
    public async Task BookingCarts()
    {
        await Register("bkg", "89990000109", master: true);
        var (_, _, service) = await Catalogue("bkg");
        // the confirmation page for a new client in a new slot
        var cart = (await Post<Mobile_BookingCart_Create_Result>("/api/bookingcart/create/4/master", new Mobile_BookingCart_Create_Model
        {
            UserId = Guid.Empty, SlotId = Guid.Empty, ServiceIds = [service], DateStart = Day.AddHours(14),
            Alias = "Ольга", Male = false, Phone = null, Duration = TimeSpan.FromHours(1)
        }, "bkg")).BookingCartId;
        var read = await Post<Mobile_BookingCart_Read_Result>("/api/bookingcart/read", new Mobile_BookingCart_Read_Model { BookingCartId = cart }, "bkg");
        // The price 1500 is the service's price from Catalogue.
        Assert.Equal(("Ольга", Day.AddHours(14), 1500f), (read.ClientName, read.DateStart!.Value, read.Price!.Value));
        Assert.Equal("Стрижка", Assert.Single(read.Services!)!.Name);

        // The master's home list holds the one active cart, flagged as seen by a master.
        var home = Assert.Single(await Post<Mobile_BookingCart_List_Result[]>("/api/bookingcart/list/4/home", new Mobile_BookingCart_List_Model(), "bkg"));
        Assert.Equal((cart, true, "Стрижка"), (home.BookingCartId, home.IsMaster!.Value, home.ServiceName));
        // read.ClientId is the client this cart created, so the master's list for that client has
        // the one cart.
        Assert.Single(await Post<Mobile_BookingCart_List_Result[]>("/api/bookingcart/list/4/master", new Mobile_BookingCart_List_Model { UserId = read.ClientId }, "bkg"));
        // Deactivating the cart at the same time removes it from the home list, as the next
        // assertion checks.
        Assert.Equal(cart, (await Post<Mobile_BookingCart_Update_Result>("/api/bookingcart/update/4/master", new Mobile_BookingCart_Update_Model
        {
            Active = false, BookingCartId = cart, DateStart = Day.AddHours(14)
        }, "bkg")).Id);
        Assert.Empty(await Post<Mobile_BookingCart_List_Result[]>("/api/bookingcart/list/4/home", new Mobile_BookingCart_List_Model(), "bkg"));
    }

    [Fact]
    public async Task MastersForAClient()
    {
        var master = await Register("mst", "89990000110", master: true, name: "Ирина");
        var (_, _, service) = await Catalogue("mst");
        // Registers device "cli" as a plain client, the device the Services and Slots tests also
        // use.
        await Register("cli", "89990000111");
        var masters = await Post<Mobile_Master_List4Service_Result[]>("/api/master/list/4/service", null, "cli");
        Assert.Contains(master, masters.Select(v => v.MasterId!.Value));
        var read = await Post<Mobile_Master_Read4Service_Result>("/api/master/read/4/service", new Mobile_Master_Read4Service_Model { MasterId = master }, "cli");
        Assert.Equal(("Ирина", "Иванова"), (read.Name, read.Surname));
        // the client books a two-hour slot for the one-hour service: the cart has the service, its price and its duration
        var slot = (await Post<Mobile_Slot_Create_Result>("/api/slot/create", new Mobile_Slot_Create_Model { DateStart = Day.AddHours(16), DateEnd = Day.AddHours(18), Active = true }, "mst")).Id;
        var cart = (await Post<Mobile_BookingCart_Create_Result>("/api/bookingcart/create/4/service", new Mobile_BookingCart_Create_Model
        {
            MasterId = master, SlotId = slot, ServiceIds = [service]
        }, "cli")).BookingCartId;
        var booked = await Post<Mobile_BookingCart_Read_Result>("/api/bookingcart/read", new Mobile_BookingCart_Read_Model { BookingCartId = cart }, "cli");
        Assert.Equal(("Стрижка", 1500f, TimeSpan.FromHours(1)), (Assert.Single(booked.Services!)!.Name, booked.Price!.Value, booked.Duration!.Value));
    }

    [Fact]
    public async Task FcmToken()
    {
        // The device has no user yet, so Data is null; server.Post is used because the result code
        // is not checked here.
        Assert.Null((await server.Post<Mobile_Device_SetFcmToken_Result>("/api/device/set/fcmtoken", new Mobile_Device_SetFcmToken_Model { FcmToken = "t-0" }, "fcm")).Data);
        await Register("fcm", "89990000112");
        // After Register the same device gets an Id back for the token.
        Assert.NotNull((await Post<Mobile_Device_SetFcmToken_Result>("/api/device/set/fcmtoken", new Mobile_Device_SetFcmToken_Model { FcmToken = "t-1" }, "fcm")).Id);
    }

    [Fact]
    public async Task ErrorsComeBackAsCodeZeroWithTheirMessage()
    {
        // No cart has this random id; the server answers with code 0 and the exception's message.
        var missing = await server.Post<Mobile_BookingCart_Read_Result>("/api/bookingcart/read", new Mobile_BookingCart_Read_Model { BookingCartId = Guid.NewGuid() }, "err");
        Assert.Null(missing.Data);
        Assert.Equal((0, "Object reference not set to an instance of an object."), (Assert.Single(missing.Results).Code, missing.Results[0].Text));
        await Register("err", "89990000113", master: true);
        // The model leaves Name unset, and the database's not-null error text comes back with code
        // 0.
        var failed = await server.Post<Mobile_Category_Create_Result>("/api/category/create", new Mobile_Category_Create_Model(), "err");
        Assert.Equal(0, Assert.Single(failed.Results).Code);
        Assert.StartsWith("23502: null value in column \"name\"", failed.Results[0].Text);
    }
}
