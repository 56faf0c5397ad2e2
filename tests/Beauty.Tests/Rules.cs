// The rules the SQL carries: whose data a device reaches, unknown devices, Guid.Empty as "none", both booking sides.

public class Rules : Db
{
    [Fact]
    public async Task SecondUserSeesNoneOfFirstMastersCategories()
    {
        await User("dev-a", "89990000001", master: true);
        await User("dev-b", "89990000002", master: true);
        var id = (await Cmd.run(new Mobile_Category_Create_Model { DeviceId = "dev-a", Name = "Волосы" })).Id;

        // Each call dev-b makes on dev-a's category returns an empty list or null rather than an
        // error.
        Assert.Empty(await Cmd.run(new Mobile_Category_List_Model { DeviceId = "dev-b" }));
        Assert.Null(await Cmd.run(new Mobile_Category_Read_Model { DeviceId = "dev-b", CategoryId = id }));
        Assert.Null(await Cmd.run(new Mobile_Category_Update_Model { DeviceId = "dev-b", CategoryId = id, Name = "Чужое" }));
        Assert.Null(await Cmd.run(new Mobile_Group_Create_Model { DeviceId = "dev-b", CategoryId = id, Name = "Чужое" }));
        Assert.Null(await Cmd.run(new Mobile_Category_Delete_Model { DeviceId = "dev-b", CategoryId = id }));
        // The name is unchanged and the category still exists, so the foreign update and delete
        // had no effect.
        Assert.Equal("Волосы", Assert.Single(await Cmd.run(new Mobile_Category_List_Model { DeviceId = "dev-a" }))!.Name);
    }

    [Fact]
    public async Task UnknownDeviceIsNotBound()
    {
        var device = await Cmd.run(new Mobile_Device_Exists_Model { DeviceId = "dev-x" });
        // dev-x was never created, so it is neither known nor bound.
        Assert.Equal((false, false), (device.Exists!.Value, device.UserBind!.Value));
        // a push token of an unknown device does not make it known (the app would skip registration)
        Assert.Null(await Cmd.run(new Mobile_Device_SetFcmToken_Model { DeviceId = "dev-x", FcmToken = "token" }));
        Assert.False((await Cmd.run(new Mobile_Device_Exists_Model { DeviceId = "dev-x" })).Exists);
        // Reads keyed by an unknown device return null, not a default object.
        Assert.Null(await Cmd.run(new Mobile_Profile_GetMaster_Model { DeviceId = "dev-x" }));
        Assert.Null(await Cmd.run(new Mobile_User_GetByDeviceId_Model { DeviceId = "dev-x" }));
    }

    [Fact]
    public async Task GuidEmptyIsNone()
    {
        var master = await User("dev-m", "89990000001", master: true);
        var cut = await Service("dev-m", await Group("dev-m"), "Стрижка", 1500, 60);
        await Slot("dev-m", 9, 10);

        // the confirmation page with no contact and no slot: a new client (a contact) and a new slot
        var cart = (await Cmd.run(new Mobile_BookingCart_Create_Model
        {
            DeviceId = "dev-m", UserId = Guid.Empty, SlotId = Guid.Empty, ServiceIds = [cut], DateStart = Day.AddHours(15),
            Duration = TimeSpan.FromHours(1), Alias = "Ольга", Male = false, Phone = "89990000005"
        })).BookingCartId;
        // The new client is now the master's only contact, with the alias and phone given to the
        // cart, and is the cart's client.
        var contact = Assert.Single(await Cmd.run(new Mobile_Contact_List4Master_Model { DeviceId = "dev-m" }))!;
        Assert.Equal(("Ольга", "89990000005"), (contact.Alias, contact.Phone));
        Assert.Equal(contact.UserId, (await Cmd.run(new Mobile_BookingCart_Read_Model { DeviceId = "dev-m", BookingCartId = cart })).ClientId);

        var slots = await Cmd.run(new Mobile_Slot_List_Model { DeviceId = "dev-m", MasterId = Guid.Empty, Date = Day });
        // The booking created a slot at 15:00 next to the free 9:00 one. It is listed as booked,
        // and the 9:00 one as free.
        Assert.Equal([(Day.AddHours(9), false), (Day.AddHours(15), true)], slots.Select(v => (v!.DateStart!.Value, v.IsBooking!.Value)));
        Assert.Equal(master, Assert.Single(await Cmd.run(new Mobile_Master_List4Service_Model()))!.MasterId);
        // MasterId Guid.Empty here resolves to the device's own master.
        Assert.Equal(cut, Assert.Single(await Cmd.run(new Mobile_Service_List4Service_Model { DeviceId = "dev-m", MasterId = Guid.Empty }))!.ServiceId);

        // clearing the day keeps the booked slot
        var cleared = await Cmd.run(new Mobile_Slot_Clear4Master_Model { DeviceId = "dev-m", MasterId = Guid.Empty, DateStart = Day });
        // Only the free 9:00 slot is returned as cleared; the booked 15:00 slot stays, as the list
        // below shows.
        Assert.Equal(slots[0]!.SlotId, Assert.Single(cleared)!.Id);
        Assert.Equal(Day.AddHours(15), Assert.Single(await Cmd.run(new Mobile_Slot_List_Model { DeviceId = "dev-m", Date = Day }))!.DateStart);
    }

    [Fact]
    public async Task ClientBooksAMastersSlot()
    {
        var master = await User("dev-m", "89990000001", master: true, name: "Ирина");
        var client = await User("dev-c", "89990000002", name: "Мария");
        var cut = await Service("dev-m", await Group("dev-m"), "Стрижка", 1500, 45);
        await Slot("dev-m", 10, 11);
        // The client takes the slot from the client view of the master's day.
        var slot = Assert.Single(await Cmd.run(new Mobile_Slot_List4Service_Model { MasterId = master, Date = Day }))!.SlotId;

        // the current user (dev-c) is the client; start and duration come from the slot and the services
        var cart = (await Cmd.run(new Mobile_BookingCart_Create_Model { DeviceId = "dev-c", MasterId = master, SlotId = slot, ServiceIds = [cut] })).BookingCartId;
        var read = await Cmd.run(new Mobile_BookingCart_Read_Model { DeviceId = "dev-c", BookingCartId = cart });
        // 10:00 is the slot's start and 45 minutes the service's length, not the slot's hour; the
        // price of 1500 comes from the one service.
        Assert.Equal((client, Day.AddHours(10), TimeSpan.FromMinutes(45), 1500f), (read.ClientId!.Value, read.DateStart!.Value, read.Duration!.Value, read.Price!.Value));

        var mine = Assert.Single(await Cmd.run(new Mobile_BookingCart_List_Model { DeviceId = "dev-c" }))!;
        // On the client's side IsMaster is false, and UserName is the master's name and surname.
        Assert.Equal((false, "Ирина Иванова"), (mine.IsMaster!.Value, mine.UserName));
        Assert.True(Assert.Single(await Cmd.run(new Mobile_BookingCart_List_Model { DeviceId = "dev-m" }))!.IsMaster);
        // Booking made the client one of the master's contacts.
        Assert.Equal(client, Assert.Single(await Cmd.run(new Mobile_Contact_List4Master_Model { DeviceId = "dev-m" }))!.UserId);
        // The booked slot no longer appears to clients.
        Assert.Empty(await Cmd.run(new Mobile_Slot_List4Service_Model { MasterId = master, Date = Day }));
    }
}

public class Generated
{
    [Fact]
    public void ModelsAreWhatTheGeneratorPrintsFromTheSql()
    {
        // The model classes are rebuilt from every embedded SQL resource and compared with the
        // checked-in Models.cs, so SQL edited without regenerating fails here.
        var sb = new System.Text.StringBuilder();
        var assembly = typeof(BaseRepo).Assembly;
        // Order() fixes the output order regardless of how the assembly lists its resources. The
        // checked-in file must follow that sorted order.
        foreach (var resource in assembly.GetManifestResourceNames().Where(v => v.StartsWith("Beauty.Sql.Mobile.")).Order())
        {
            var parts = resource.Split('.'); // Beauty.Sql.Mobile.<Table>.<Method>.sql
            var sql = new StreamReader(assembly.GetManifestResourceStream(resource)!).ReadToEnd();
            // parts[3] and parts[4] are the table and method, giving model names such as
            // Mobile_User_Create.
            new Zenvevel.Postgres.RepoGenerator.RepoClassPrinter($"Mobile_{parts[3]}_{parts[4]}", sql).Parse().PrintModel(sb);
        }
        // The loop climbs from the test output folder to the folder holding the solution file,
        // which is the root of the source tree.
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "LordaVel.slnx"))) root = root.Parent!;
        var models = File.ReadAllText(Path.Combine(root.FullName, "src/Beauty/Repo/Models.cs"));
        // Only the text after the line holding the namespace declaration is compared, so the
        // usings and namespace above it are not checked.
        Assert.Equal(sb.ToString(), models[(models.IndexOf('\n', models.IndexOf("namespace Beauty;")) + 1)..]);
    }
}
