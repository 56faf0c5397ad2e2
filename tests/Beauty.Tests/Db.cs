using Npgsql;
using Zenvevel.Postgres;

/// <summary>Each test gets a fresh database of its class (lordavel_test_beauty_&lt;class&gt;) from Beauty.Schema.Apply,
/// and runs the operations as the server does: BaseRepo.run on one NpgsqlCommand.</summary>
public abstract class Db : IAsyncLifetime
{
    /// <summary>
    /// Tomorrow at midnight, so slots built from it lie ahead of now. Hours are added to it:
    /// Slot(device, 10, 12) spans 10:00 to 12:00 of that day.
    /// </summary>
    protected static readonly DateTime Day = DateTime.Today.AddDays(1);
    private NpgsqlConnection connection = null!;
    protected NpgsqlCommand Cmd = null!;

    public async Task InitializeAsync()
    {
        var pg = Environment.GetEnvironmentVariable("LORDAVEL_PG") ?? "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
        // One database per test class, named after the lower-cased class name, so classes that run
        // side by side never share rows.
        var name = "lordavel_test_beauty_" + GetType().Name.ToLowerInvariant();
        // The drop runs on a connection without the test database, since PostgreSQL won't drop the
        // database a session is using. "with (force)" ends any sessions still open on it.
        await using (var admin = await pg.CreateNpgsqlConnection())
            await admin.CreateCommand($"drop database if exists {name} with (force)").ExecuteNonQueryAsync();
        // This runs after the drop, so each test starts from the schema alone, with no rows left
        // by an earlier test of the class.
        connection = await (await Schema.Apply(pg + ";Database=" + name)).CreateNpgsqlConnection();
        Cmd = connection.CreateCommand();
    }

    public async Task DisposeAsync()
    {
        await Cmd.DisposeAsync();
        NpgsqlConnection.ClearPool(connection); // the next test of the class drops this database
        await connection.DisposeAsync();
    }

    /// <summary>Registers a user on a device (the app's registration), a master if asked.</summary>
    protected async Task<Guid> User(string device, string phone, bool master = false, string name = "Анна")
    {
        var user = await Cmd.run(new Mobile_User_Create_Model
        {
            DeviceId = device, Name = name, Surname = "Иванова", Male = false, PhoneNumber = phone, TimeZone = TimeSpan.FromHours(3)
        });
        // SetMaster finds the user by device, so it only works after Create has bound the user to
        // that device.
        if (master) await Cmd.run(new Mobile_Profile_SetMaster_Model { DeviceId = device, IsMaster = true });
        return user.UserId!.Value;
    }

    /// <summary>A category with one group, as the master sets them up; the group's id.</summary>
    protected async Task<Guid> Group(string device)
    {
        var category = await Cmd.run(new Mobile_Category_Create_Model { DeviceId = device, Name = "Волосы" });
        return (await Cmd.run(new Mobile_Group_Create_Model { DeviceId = device, CategoryId = category.Id, Name = "Стрижки" })).Id!.Value;
    }

    protected async Task<Guid> Service(string device, Guid group, string name, float price, int minutes) =>
        (await Cmd.run(new Mobile_Service_Create_Model
        {
            DeviceId = device, GroupId = group, Name = name, Price = price, Duration = TimeSpan.FromMinutes(minutes), Active = true
        })).ServiceId!.Value;

    protected async Task<Guid> Slot(string device, int from, int to) =>
        (await Cmd.run(new Mobile_Slot_Create_Model
        {
            DeviceId = device, DateStart = Day.AddHours(from), DateEnd = Day.AddHours(to), Active = true
        })).Id!.Value;

    /// <summary>The master's contact (as the app's contact page adds it); the contact's user id.</summary>
    protected async Task<Guid> Contact(string device, string alias, string phone = "")
    {
        await Cmd.run(new Mobile_Contact_Create4Master_Model { DeviceId = device, Alias = alias, Phone = phone, Male = false, Comment = "" });
        var contacts = await Cmd.run(new Mobile_Contact_List4Master_Model { DeviceId = device });
        // The created contact is looked up again by alias to get its user id. Single throws if two
        // contacts share the alias.
        return contacts.Single(v => v.Alias == alias).UserId!.Value;
    }
}
