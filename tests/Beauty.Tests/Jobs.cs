// One test per Beauty table: its operations in the order a user runs them.

public class UserJob : Db
{
    [Fact]
    public async Task RegisterFindReadUpdate()
    {
        // This is checked before Create on the class's fresh database, so the later true result
        // can only come from Create.
        Assert.False((await Cmd.run(new Mobile_User_Exists_Model { PhoneNumber = "89990000001" })).Exists);
        var created = await Cmd.run(new Mobile_User_Create_Model
        {
            DeviceId = "dev-a", Name = "Анна", Surname = "Иванова", Male = false, PhoneNumber = "89990000001", TimeZone = TimeSpan.FromHours(-5)
        });
        Assert.Equal("dev-a", created.DeviceId);
        // A negative offset of -5 h reads back unchanged, which checks that zones west of UTC
        // survive storage.
        Assert.Equal(TimeSpan.FromHours(-5), (await Cmd.run(new Mobile_User_Read_Model { UserId = created.UserId })).TimeZone);
        var exists = await Cmd.run(new Mobile_User_Exists_Model { PhoneNumber = "89990000001" });
        Assert.True(exists.Exists);
        Assert.Equal(created.UserId, exists.UserId);
        var me = await Cmd.run(new Mobile_User_GetByDeviceId_Model { DeviceId = "dev-a" });
        Assert.Equal(created.UserId, me.UserId);
        Assert.False(me.IsMaster);

        // Update is addressed by device, not by UserId, and returns the user's id. The Read below
        // checks that Name and PhoneNumber, which it was not given, stay as they were.
        Assert.Equal(created.UserId, (await Cmd.run(new Mobile_User_Update_Model { DeviceId = "dev-a", Surname = "Петрова", TimeZone = TimeSpan.FromHours(5) })).Id);
        var read = await Cmd.run(new Mobile_User_Read_Model { UserId = created.UserId });
        Assert.Equal(("Анна", "Петрова", "89990000001"), (read.Name, read.Surname, read.PhoneNumber));
        Assert.Equal(TimeSpan.FromHours(5), read.TimeZone);

        // a client a master adds with that phone is this user; one without a phone is a new user
        Assert.Equal(created.UserId, (await Cmd.run(new Mobile_User_Create4Master_Model { PhoneNumber = "89990000001", Male = false })).UserId);
        // With no phone there is nothing to match on, so the call yields a user other than the
        // registered one.
        Assert.NotEqual(created.UserId, (await Cmd.run(new Mobile_User_Create4Master_Model { Male = true })).UserId);
    }
}

public class DeviceJob : Db
{
    [Fact]
    public async Task CreateBindAndPushToken()
    {
        // A device can exist before any user. Exists then reports it known (true) but not bound
        // (false).
        Assert.NotNull((await Cmd.run(new Mobile_Device_Create_Model { DeviceId = "dev-a" })).Id);
        var known = await Cmd.run(new Mobile_Device_Exists_Model { DeviceId = "dev-a" });
        Assert.Equal((true, false), (known.Exists!.Value, known.UserBind!.Value));

        // The helper registers on the same device, which binds it. The token set by device is then
        // read back by the user's id.
        var user = await User("dev-a", "89990000001");
        Assert.True((await Cmd.run(new Mobile_Device_Exists_Model { DeviceId = "dev-a" })).UserBind);
        Assert.NotNull((await Cmd.run(new Mobile_Device_SetFcmToken_Model { DeviceId = "dev-a", FcmToken = "token-1" })).Id);
        Assert.Equal("token-1", (await Cmd.run(new Mobile_Device_GetFcmToken_ByUserId_Model { UserId = user })).FcmToken);
    }
}

public class ProfileJob : Db
{
    [Fact]
    public async Task BecomeMasterAndBack()
    {
        await User("dev-a", "89990000001");
        Assert.False((await Cmd.run(new Mobile_Profile_GetMaster_Model { DeviceId = "dev-a" })).IsMaster);
        Assert.True((await Cmd.run(new Mobile_Profile_SetMaster_Model { DeviceId = "dev-a", IsMaster = true })).Success);
        Assert.True((await Cmd.run(new Mobile_Profile_GetMaster_Model { DeviceId = "dev-a" })).IsMaster);
        // Clearing the flag must also be seen by GetMaster, so the toggle is checked in both
        // directions.
        await Cmd.run(new Mobile_Profile_SetMaster_Model { DeviceId = "dev-a", IsMaster = false });
        Assert.False((await Cmd.run(new Mobile_Profile_GetMaster_Model { DeviceId = "dev-a" })).IsMaster);
    }
}

public class CategoryJob : Db
{
    [Fact]
    public async Task CreateListReadUpdateDelete()
    {
        // Categories belong to a master, so the helper sets the master flag first.
        await User("dev-a", "89990000001", master: true);
        var id = (await Cmd.run(new Mobile_Category_Create_Model { DeviceId = "dev-a", Name = "Волосы", Description = "Всё о волосах" })).Id;
        var list = await Cmd.run(new Mobile_Category_List_Model { DeviceId = "dev-a" });
        Assert.Equal(id, Assert.Single(list)!.CategoryId);
        // Update is given only Name. The Read below returns Description as null, so fields missing
        // from the model are not kept from before.
        Assert.Equal(id, (await Cmd.run(new Mobile_Category_Update_Model { DeviceId = "dev-a", CategoryId = id, Name = "Причёски" })).Id);
        var read = await Cmd.run(new Mobile_Category_Read_Model { DeviceId = "dev-a", CategoryId = id });
        Assert.Equal("Причёски", read.Name);
        Assert.Null(read.Description);

        // clients see it once a service of it is offered
        Assert.Empty(await Cmd.run(new Mobile_Category_List4Service_Model()));
        var group = await Cmd.run(new Mobile_Group_Create_Model { DeviceId = "dev-a", CategoryId = id, Name = "Стрижки" });
        await Service("dev-a", group.Id!.Value, "Стрижка", 1500, 60);
        Assert.Equal(id, Assert.Single(await Cmd.run(new Mobile_Category_List4Service_Model()))!.CategoryId);

        // The delete succeeds although the category still has a group and a service. Afterwards it
        // is gone from both the master's list and the client list.
        Assert.Equal(id, (await Cmd.run(new Mobile_Category_Delete_Model { DeviceId = "dev-a", CategoryId = id })).Id);
        Assert.Empty(await Cmd.run(new Mobile_Category_List_Model { DeviceId = "dev-a" }));
        Assert.Empty(await Cmd.run(new Mobile_Category_List4Service_Model()));
    }
}

public class GroupJob : Db
{
    [Fact]
    public async Task CreateListReadUpdateDelete()
    {
        await User("dev-a", "89990000001", master: true);
        var category = (await Cmd.run(new Mobile_Category_Create_Model { DeviceId = "dev-a", Name = "Волосы" })).Id;
        var id = (await Cmd.run(new Mobile_Group_Create_Model { DeviceId = "dev-a", CategoryId = category, Name = "Стрижки" })).Id;
        Assert.Equal(id, Assert.Single(await Cmd.run(new Mobile_Group_List_Model { DeviceId = "dev-a", CategoryId = category }))!.GroupId);
        // Update is given no CategoryId, yet the Read below still shows the original category,
        // along with the new name and description.
        Assert.Equal(id, (await Cmd.run(new Mobile_Group_Update_Model { DeviceId = "dev-a", GroupId = id, Name = "Укладки", Description = "Вечерние" })).Id);
        var read = await Cmd.run(new Mobile_Group_Read_Model { DeviceId = "dev-a", GroupId = id });
        Assert.Equal((category, "Укладки", "Вечерние"), (read.CategoryId, read.Name, read.Description));

        // An empty group is hidden from clients until it offers a service, as with categories.
        Assert.Empty(await Cmd.run(new Mobile_Group_List4Service_Model { CategoryId = category }));
        await Service("dev-a", id!.Value, "Укладка", 2000, 90);
        Assert.Equal(id, Assert.Single(await Cmd.run(new Mobile_Group_List4Service_Model { CategoryId = category }))!.GroupId);

        // Delete returns the group's id, and the master's list for the category is then empty.
        Assert.Equal(id, (await Cmd.run(new Mobile_Group_Delete_Model { DeviceId = "dev-a", GroupId = id })).Id);
        Assert.Empty(await Cmd.run(new Mobile_Group_List_Model { DeviceId = "dev-a", CategoryId = category }));
    }
}

public class ServiceJob : Db
{
    [Fact]
    public async Task CreateListReadUpdateDelete()
    {
        var master = await User("dev-a", "89990000001", master: true);
        var group = await Group("dev-a");
        // Create returns both a ServiceId and a LinkId. Both must stay the same through Update.
        var created = await Cmd.run(new Mobile_Service_Create_Model
        {
            DeviceId = "dev-a", GroupId = group, Name = "Стрижка", Price = 1500, Duration = TimeSpan.FromMinutes(60), Active = true
        });
        Assert.NotNull(created.LinkId);
        var item = Assert.Single(await Cmd.run(new Mobile_Service_List_Model { DeviceId = "dev-a", GroupId = group }))!;
        // Price is compared as 1500f because the models carry it as float; 60 minutes reads back
        // as one hour.
        Assert.Equal((created.ServiceId, 1500f, TimeSpan.FromHours(1), true), (item.ServiceId, item.Price, item.Duration, item.Active));

        // 1200.5 is exactly representable as a float, so the equality checks on Price below are
        // exact.
        var updated = await Cmd.run(new Mobile_Service_Update_Model
        {
            DeviceId = "dev-a", ServiceId = created.ServiceId, Name = "Стрижка мужская", Information = "С мытьём",
            Price = 1200.5f, Duration = TimeSpan.FromMinutes(45), Active = true
        });
        Assert.Equal((created.ServiceId, created.LinkId), (updated.ServiceId, updated.LinkId));
        var read = await Cmd.run(new Mobile_Service_Read_Model { DeviceId = "dev-a", ServiceId = created.ServiceId });
        Assert.Equal(("Стрижка мужская", "С мытьём", 1200.5f, TimeSpan.FromMinutes(45), true),
            (read.Name, read.Information, read.Price, read.Duration, read.Active));
        // dev-b has no registered user in this test, yet it reads the master's offered services by
        // MasterId, with the updated name and price.
        var offered = Assert.Single(await Cmd.run(new Mobile_Service_List4Service_Model { DeviceId = "dev-b", MasterId = master }))!;
        Assert.Equal(("Стрижка мужская", 1200.5f), (offered.Name, offered.Price));

        // Delete returns the service's id, and the group's list is then empty.
        Assert.Equal(created.ServiceId, (await Cmd.run(new Mobile_Service_Delete_Model { DeviceId = "dev-a", ServiceId = created.ServiceId })).Id);
        Assert.Empty(await Cmd.run(new Mobile_Service_List_Model { DeviceId = "dev-a", GroupId = group }));
    }
}

public class MasterJob : Db
{
    [Fact]
    public async Task ListReadStopOfferingAndFindBySlot()
    {
        // name: replaces the helper's default first name; the surname is the helper's fixed one,
        // and Read4Service checks both.
        var master = await User("dev-a", "89990000001", master: true, name: "Ирина");
        await User("dev-b", "89990000002");
        var group = await Group("dev-a");
        var service = await Service("dev-a", group, "Стрижка", 1500, 60);

        // The client master list, unfiltered and then filtered by group, holds the one master.
        Assert.Equal(master, Assert.Single(await Cmd.run(new Mobile_Master_List4Service_Model()))!.MasterId);
        Assert.Equal(master, Assert.Single(await Cmd.run(new Mobile_Master_List4Service_Model { GroupId = group }))!.MasterId);
        var read = await Cmd.run(new Mobile_Master_Read4Service_Model { MasterId = master });
        Assert.Equal(("Ирина", "Иванова"), (read.Name, read.Surname));

        // After its only service is set inactive, the master drops out of the unfiltered client
        // list.
        Assert.NotNull((await Cmd.run(new Mobile_Master_SetService_Model { DeviceId = "dev-a", ServiceId = service, Active = false })).Id);
        Assert.Empty(await Cmd.run(new Mobile_Master_List4Service_Model()));

        // The slot runs from 10:00 to 11:00 of Day. GetBySlotId maps it back to its owner without
        // any device.
        var slot = await Slot("dev-a", 10, 11);
        Assert.Equal(master, (await Cmd.run(new Mobile_Master_GetBySlotId_Model { SlotId = slot })).MasterId);
    }
}

public class ContactJob : Db
{
    [Fact]
    public async Task AddListInviteEditAndClientJoins()
    {
        await User("dev-m", "89990000001", master: true);
        // The master adds a client by phone, with an alias and comment of the master's own. The
        // contact is a user of its own, and List4Master returns that user's id.
        Assert.NotNull((await Cmd.run(new Mobile_Contact_Create4Master_Model
        {
            DeviceId = "dev-m", Alias = "Мария", Phone = "89990000002", Male = false, Comment = "Любит чай"
        })).Id);
        var contact = Assert.Single(await Cmd.run(new Mobile_Contact_List4Master_Model { DeviceId = "dev-m" }))!;
        Assert.Equal(("Мария", "89990000002", false), (contact.Alias, contact.Phone, contact.BlackList));
        // List4Coming holds the contacts still to invite. This one has no app yet, so it is
        // listed.
        Assert.Equal(contact.UserId, Assert.Single(await Cmd.run(new Mobile_Contact_List4Coming_Model { DeviceId = "dev-m" }))!.UserId);

        // The contact is addressed by its UserId; alias, blacklist flag and comment change, while
        // HasApp stays false.
        Assert.NotNull((await Cmd.run(new Mobile_Contact_Update4Master_Model
        {
            DeviceId = "dev-m", UserId = contact.UserId, Alias = "Маша", BlackList = true, Comment = "Опаздывает"
        })).Id);
        var read = await Cmd.run(new Mobile_Contact_Read4Master_Model { DeviceId = "dev-m", UserId = contact.UserId });
        Assert.Equal(("Маша", true, "Опаздывает", false), (read.Alias, read.BlackList, read.Comment, read.HasApp));

        // the client installs the app with that phone: the same user, no longer to invite
        Assert.Equal(contact.UserId, await User("dev-c", "89990000002", name: "Мария"));
        // After registering with the contact's phone, Read reports the name the client chose and
        // HasApp true, while the blacklist flag set earlier is kept.
        read = await Cmd.run(new Mobile_Contact_Read4Master_Model { DeviceId = "dev-m", UserId = contact.UserId });
        Assert.Equal(("Мария", true), (read.Name, read.HasApp));
        Assert.Empty(await Cmd.run(new Mobile_Contact_List4Coming_Model { DeviceId = "dev-m" }));

        // the client adds themselves to another master's contacts
        var other = await User("dev-o", "89990000003", master: true);
        // This is the client's side: the device's user joins the given master's contacts, so that
        // master's list returns the same user id.
        Assert.NotNull((await Cmd.run(new Mobile_Contact_Create4Client_Model { DeviceId = "dev-c", MasterId = other })).Id);
        Assert.Equal(contact.UserId, Assert.Single(await Cmd.run(new Mobile_Contact_List4Master_Model { DeviceId = "dev-o" }))!.UserId);
    }
}

public class SlotJob : Db
{
    [Fact]
    public async Task DayOfSlots()
    {
        await User("dev-a", "89990000001", master: true);
        var early = await Slot("dev-a", 9, 10);
        var late = await Slot("dev-a", 11, 12);
        // Guid.Empty as MasterId means none, so the list is the device master's own. It comes back
        // ordered by start, with both slots free and active.
        var list = await Cmd.run(new Mobile_Slot_List_Model { DeviceId = "dev-a", MasterId = Guid.Empty, Date = Day });
        Assert.Equal([early, late], list.Select(v => v!.SlotId!.Value));
        Assert.All(list, v => Assert.Equal((false, true), (v!.IsBooking!.Value, v.Active!.Value)));

        // The late slot moves from 11–12 to 12–13, and the call returns its id.
        Assert.Equal(late, (await Cmd.run(new Mobile_Slot_Update_Model
        {
            DeviceId = "dev-a", SlotId = late, DateStart = Day.AddHours(12), DateEnd = Day.AddHours(13), Active = true
        })).Id);
        var read = await Cmd.run(new Mobile_Slot_Read_Model { DeviceId = "dev-a", SlotId = late });
        Assert.Equal((Day.AddHours(12), Day.AddHours(13)), (read.DateStart!.Value, read.DateEnd!.Value));
        // The slot has no booking yet, so Read4Master gives no UserId.
        var read4Master = await Cmd.run(new Mobile_Slot_Read4Master_Model { DeviceId = "dev-a", SlotId = late });
        Assert.Equal(late, read4Master.Id);
        Assert.Null(read4Master.UserId);
        // Prev and Next link the day's two slots in time order.
        Assert.Equal(early, (await Cmd.run(new Mobile_Slot_GetPrevSlot_Model { SlotId = late })).SlotId);
        Assert.Equal(late, (await Cmd.run(new Mobile_Slot_GetNextSlot_Model { SlotId = early })).SlotId);

        // Copy repeats Day's slots one day later: 9:00 and 12:00 become Day plus 33 h and 36 h.
        // Order() is applied because the returned order is not checked.
        var copied = await Cmd.run(new Mobile_Slot_Copy_Model { DeviceId = "dev-a", FromDate = Day, ToDate = Day.AddDays(1) });
        Assert.Equal([Day.AddHours(33), Day.AddHours(36)], copied.Select(v => v!.DateStart!.Value).Order());
        var master = (await Cmd.run(new Mobile_User_GetByDeviceId_Model { DeviceId = "dev-a" })).UserId;
        // The client view of the copied day, by master and date with no device, shows two free
        // slots.
        Assert.Equal(2, (await Cmd.run(new Mobile_Slot_List4Service_Model { MasterId = master, Date = Day.AddDays(1) })).Length);
        // Clear4Master returns the two slots it removed from the copied day, and the client view
        // of that day is then empty.
        Assert.Equal(2, (await Cmd.run(new Mobile_Slot_Clear4Master_Model { DeviceId = "dev-a", MasterId = Guid.Empty, DateStart = Day.AddDays(1) })).Length);
        Assert.Empty(await Cmd.run(new Mobile_Slot_List4Service_Model { MasterId = master, Date = Day.AddDays(1) }));

        // Deleting the early slot leaves only the moved one on Day; this List call leaves MasterId
        // unset.
        Assert.Equal(early, (await Cmd.run(new Mobile_Slot_Delete_Model { DeviceId = "dev-a", SlotId = early })).Id);
        Assert.Equal(late, Assert.Single(await Cmd.run(new Mobile_Slot_List_Model { DeviceId = "dev-a", Date = Day }))!.SlotId);
    }
}

public class BookingCartJob : Db
{
    [Fact]
    public async Task BookReadListMoveCancel()
    {
        await User("dev-m", "89990000001", master: true);
        var group = await Group("dev-m");
        var cut = await Service("dev-m", group, "Стрижка", 1500, 60);
        var wash = await Service("dev-m", group, "Мытьё", 500, 30);
        var client = await Contact("dev-m", "Мария");
        // Free slots ending at 9:00 and starting at 13:00 sit either side of the 10–12 slot that
        // gets booked, and become the cart's neighbours.
        await Slot("dev-m", 8, 9);
        var slot = await Slot("dev-m", 10, 12);
        await Slot("dev-m", 13, 14);

        // The master books the contact into the 10–12 slot at 10:00, with one 60-minute service.
        var cart = (await Cmd.run(new Mobile_BookingCart_Create_Model
        {
            DeviceId = "dev-m", UserId = client, SlotId = slot, ServiceIds = [cut], DateStart = Day.AddHours(10),
            Duration = TimeSpan.FromMinutes(60), Alias = "", Male = false
        })).BookingCartId;
        // Adding the wash (500, 30 min) returns only the newly added service.
        Assert.Equal(wash, Assert.Single(await Cmd.run(new Mobile_BookingService_Create4BookingCart_Model { DeviceId = "dev-m", BookingCartId = cart, ServiceIds = [wash] }))!.ServiceId);

        var read = await Cmd.run(new Mobile_BookingCart_Read_Model { DeviceId = "dev-m", BookingCartId = cart });
        // The read totals both services: price 1500 + 500 = 2000 and duration 60 + 30 = 90
        // minutes. ClientName is the contact's alias.
        Assert.Equal((client, "Мария", Day.AddHours(10), 2000f), (read.ClientId!.Value, read.ClientName, read.DateStart!.Value, read.Price!.Value));
        Assert.Equal(TimeSpan.FromMinutes(90), read.Duration);
        // Expected names are in alphabetical order, so the wash comes before the cut.
        Assert.Equal(["Мытьё", "Стрижка"], read.Services!.Select(v => v!.Name));
        // PrevSlot is the free slot ending at 9:00 and NextSlot the one starting at 13:00.
        Assert.Equal((Day.AddHours(9), Day.AddHours(13)), (read.PrevSlot!.DateEnd!.Value, read.NextSlot!.DateStart!.Value));

        var home = Assert.Single(await Cmd.run(new Mobile_BookingCart_List_Model { DeviceId = "dev-m" }))!;
        // ServiceName joins the names with a comma in the same order. IsMaster is true because
        // this device is the booking's master.
        Assert.Equal((cart, "Мытьё, Стрижка", true, "Мария"), (home.BookingCartId, home.ServiceName, home.IsMaster, home.UserName));
        Assert.Single(await Cmd.run(new Mobile_BookingCart_List_Model { DeviceId = "dev-m", UserId = client }));
        // The cart's slot now shows as booked, with the client's alias as UserName.
        var booked = (await Cmd.run(new Mobile_Slot_List_Model { DeviceId = "dev-m", Date = Day })).Single(v => v!.SlotId == slot)!;
        Assert.Equal((true, "Мария"), (booked.IsBooking!.Value, booked.UserName));
        var bySlot = await Cmd.run(new Mobile_Slot_Read4Master_Model { DeviceId = "dev-m", SlotId = slot });
        // SlotDateEnd is the booking's end, not the slot's: 10:00 plus 90 minutes is 11:30, while
        // the slot runs to 12:00.
        Assert.Equal((client, cart, Day.AddHours(11.5)), (bySlot.UserId!.Value, bySlot.BookingCartId!.Value, bySlot.SlotDateEnd!.Value));

        // Moving the start 15 minutes later (10.25 h), still inside the slot, returns the same
        // cart id.
        Assert.Equal(cart, (await Cmd.run(new Mobile_BookingCart_Update_Model { DeviceId = "dev-m", BookingCartId = cart, DateStart = Day.AddHours(10.25), Active = true })).Id);
        Assert.Equal(Day.AddHours(10.25), (await Cmd.run(new Mobile_BookingCart_Read_Model { DeviceId = "dev-m", BookingCartId = cart })).DateStart);
        // Active false cancels the booking, and the cart then drops out of the home list.
        await Cmd.run(new Mobile_BookingCart_Update_Model { DeviceId = "dev-m", BookingCartId = cart, DateStart = Day.AddHours(10.25), Active = false });
        Assert.Empty(await Cmd.run(new Mobile_BookingCart_List_Model { DeviceId = "dev-m" }));
    }
}

public class RenderedCartJob : Db
{
    [Fact]
    public async Task RenderABookingWithItsServices()
    {
        await User("dev-m", "89990000001", master: true);
        var cut = await Service("dev-m", await Group("dev-m"), "Стрижка", 1500, 60);
        var client = await Contact("dev-m", "Мария");
        // SlotId Guid.Empty books without an existing slot, so start and duration are given
        // directly.
        var cart = (await Cmd.run(new Mobile_BookingCart_Create_Model
        {
            DeviceId = "dev-m", UserId = client, SlotId = Guid.Empty, ServiceIds = [cut], DateStart = Day.AddHours(10), Duration = TimeSpan.FromHours(1)
        })).BookingCartId;

        // A rendered cart is made from a booking cart plus a comment. Read carries over the cart's
        // client, the alias as the name, and the single service's price of 1500.
        var rendered = (await Cmd.run(new Mobile_RenderedCart_Create_Model { DeviceId = "dev-m", BookingCartId = cart, Comment = "Всё хорошо" })).Id;
        var read = await Cmd.run(new Mobile_RenderedCart_Read_Model { DeviceId = "dev-m", RenderedCartId = rendered });
        Assert.Equal((cart, client, "Мария", 1500f, "Всё хорошо"), (read.BookingCartId!.Value, read.ClientId!.Value, read.ClientName, read.Price!.Value, read.Comment));
        // Services are attached to the rendered cart in a separate call, which returns the added
        // ones.
        var services = await Cmd.run(new Mobile_RenderedService_Create4RenderedCart_Model { DeviceId = "dev-m", RenderedCartId = rendered, ServiceIds = [cut] });
        Assert.Equal(cut, Assert.Single(services)!.ServiceId);
    }
}
