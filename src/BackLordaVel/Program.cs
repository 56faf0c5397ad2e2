// BackLordaVel: the API server of the LordaVel app. Each "/api/..." path the app posts to hands its body to the
// matching Beauty operation (BaseRepo.run) and replies in the app's ApiResponse shape { Data, Results: [{ Code, Text }] }.
using System.Text.Json;
using Beauty;
using Zenvevel.Postgres;
using C = Npgsql.NpgsqlCommand;

// Settings files are read from the binary's folder whatever the working directory.
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
// Awaited before the app is built; what it returns is what every operation opens its connection
// from.
var connectionString = await Schema.Apply(builder.Configuration.GetConnectionString("Beauty")!);
var sms = new SmsGateway.Gateway(Path.Combine(AppContext.BaseDirectory, builder.Configuration["Sms:Outbox"]!));
// Web defaults match request names ignoring case, but with no naming policy replies keep the
// PascalCase names Data, Results, Code, Text.
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNamingPolicy = null };
var app = builder.Build();

// Every endpoint: the body as its model ({} when empty), the caller's device (header X-Device-Id) into the model's
// DeviceId, then the job; its result is Data with Code 2, an error is Code 0 with its message.
void Post<TModel>(string path, Func<TModel, Task<object?>> job) where TModel : new() =>
	app.MapPost(path, async (HttpContext http) =>
	{
		try
		{
			var body = await new StreamReader(http.Request.Body).ReadToEndAsync();
			// An empty or blank body gives a default model, so endpoints needing no input can be
			// posted with nothing.
			var model = string.IsNullOrWhiteSpace(body) ? new TModel() : JsonSerializer.Deserialize<TModel>(body, json)!;
			// The header always wins over a DeviceId in the body and sets null when absent; models
			// without DeviceId are left as they are.
			typeof(TModel).GetProperty("DeviceId")?.SetValue(model, http.Request.Headers["X-Device-Id"].FirstOrDefault());
			// Every reply here is HTTP 200; success and failure differ only by Code, 2 or 0.
			return Results.Json(new Reply(await job(model), [new Result(2, null)]), json);
		}
		catch (Exception e)
		{
			app.Logger.LogWarning(e, "{Path}", path);
			// The exception's message reaches the app as Text.
			return Results.Json(new Reply(null, [new Result(0, e.Message)]), json);
		}
	});

// A Beauty operation, on a connection of its own
void Run<TModel, TResult>(string path, Func<C, TModel, Task<TResult>> run) where TModel : new() =>
	Post<TModel>(path, async model =>
	{
		// A fresh connection and command per request, disposed when the operation ends or throws.
		await using var connection = await connectionString.CreateNpgsqlConnection();
		await using var cmd = connection.CreateCommand();
		return await run(cmd, model);
	});

Run("/api/device/check", (C c, Mobile_Device_Exists_Model m) => c.run(m));
Run("/api/device/set/fcmtoken", (C c, Mobile_Device_SetFcmToken_Model m) => c.run(m));
Run("/api/user/create", (C c, Mobile_User_Create_Model m) => c.run(m));
Run("/api/profile/get/master", (C c, Mobile_Profile_GetMaster_Model m) => c.run(m));
Run("/api/profile/set/master", (C c, Mobile_Profile_SetMaster_Model m) => c.run(m));

Run("/api/category/create", (C c, Mobile_Category_Create_Model m) => c.run(m));
Run("/api/category/read", (C c, Mobile_Category_Read_Model m) => c.run(m));
Run("/api/category/update", (C c, Mobile_Category_Update_Model m) => c.run(m));
Run("/api/category/delete", (C c, Mobile_Category_Delete_Model m) => c.run(m));
Run("/api/category/list", (C c, Mobile_Category_List_Model m) => c.run(m));
Run("/api/category/list/4/service", (C c, Mobile_Category_List4Service_Model m) => c.run(m));

Run("/api/group/create", (C c, Mobile_Group_Create_Model m) => c.run(m));
Run("/api/group/read", (C c, Mobile_Group_Read_Model m) => c.run(m));
Run("/api/group/update", (C c, Mobile_Group_Update_Model m) => c.run(m));
Run("/api/group/delete", (C c, Mobile_Group_Delete_Model m) => c.run(m));
Run("/api/group/list", (C c, Mobile_Group_List_Model m) => c.run(m));
Run("/api/group/list/4/service", (C c, Mobile_Group_List4Service_Model m) => c.run(m));

Run("/api/service/create", (C c, Mobile_Service_Create_Model m) => c.run(m));
Run("/api/service/read", (C c, Mobile_Service_Read_Model m) => c.run(m));
Run("/api/service/update", (C c, Mobile_Service_Update_Model m) => c.run(m));
Run("/api/service/delete", (C c, Mobile_Service_Delete_Model m) => c.run(m));
Run("/api/service/list", (C c, Mobile_Service_List_Model m) => c.run(m));
Run("/api/service/list/4/service", (C c, Mobile_Service_List4Service_Model m) => c.run(m));
// Same model as /service/list/4/service; the two slot lists and the two booking lists likewise
// share one model each.
Run("/api/service/list/4/master", (C c, Mobile_Service_List4Service_Model m) => c.run(m));

Run("/api/master/list/4/service", (C c, Mobile_Master_List4Service_Model m) => c.run(m));
Run("/api/master/read/4/service", (C c, Mobile_Master_Read4Service_Model m) => c.run(m));

Run("/api/slot/create", (C c, Mobile_Slot_Create_Model m) => c.run(m));
// /slot/read runs the Read4Master operation.
Run("/api/slot/read", (C c, Mobile_Slot_Read4Master_Model m) => c.run(m));
Run("/api/slot/update", (C c, Mobile_Slot_Update_Model m) => c.run(m));
Run("/api/slot/delete", (C c, Mobile_Slot_Delete_Model m) => c.run(m));
Run("/api/slot/list", (C c, Mobile_Slot_List_Model m) => c.run(m));
Run("/api/slot/list/4/master", (C c, Mobile_Slot_List_Model m) => c.run(m));
Run("/api/slot/list/4/service", (C c, Mobile_Slot_List4Service_Model m) => c.run(m));
Run("/api/slot/copy", (C c, Mobile_Slot_Copy_Model m) => c.run(m));
Run("/api/slot/clear/4/master", (C c, Mobile_Slot_Clear4Master_Model m) => c.run(m));

Run("/api/contact/create/4/master", (C c, Mobile_Contact_Create4Master_Model m) => c.run(m));
Run("/api/contact/read/4/master", (C c, Mobile_Contact_Read4Master_Model m) => c.run(m));
Run("/api/contact/update/4/master", (C c, Mobile_Contact_Update4Master_Model m) => c.run(m));
Run("/api/contact/list/4/master", (C c, Mobile_Contact_List4Master_Model m) => c.run(m));
Run("/api/contact/list/4/coming", (C c, Mobile_Contact_List4Coming_Model m) => c.run(m));

Run("/api/bookingcart/create/4/master", (C c, Mobile_BookingCart_Create_Model m) => c.run(m));
// the client booking a master's slot (MasterId given: the caller is the client): the cart with no services and no
// duration of its own, then its services, which add their price and duration to it; both or neither
Run("/api/bookingcart/create/4/service", async (C c, Mobile_BookingCart_Create_Model m) =>
{
	// A throw from either run skips Commit, and the reply carries Code 0.
	await c.WithTransaction();
	var cart = await c.run(new Mobile_BookingCart_Create_Model { DeviceId = m.DeviceId, MasterId = m.MasterId, SlotId = m.SlotId, ServiceIds = [], Duration = TimeSpan.Zero });
	// The services attach to the cart id the first run returned; the reply's Data is that first
	// result.
	await c.run(new Mobile_BookingService_Create4BookingCart_Model { DeviceId = m.DeviceId, BookingCartId = cart.BookingCartId, ServiceIds = m.ServiceIds });
	await c.Commit();
	return cart;
});
Run("/api/bookingcart/read", (C c, Mobile_BookingCart_Read_Model m) => c.run(m));
Run("/api/bookingcart/update/4/master", (C c, Mobile_BookingCart_Update_Model m) => c.run(m));
Run("/api/bookingcart/list/4/home", (C c, Mobile_BookingCart_List_Model m) => c.run(m));
Run("/api/bookingcart/list/4/master", (C c, Mobile_BookingCart_List_Model m) => c.run(m));

// The app's package (Config.AppUpdateEndpoint in the app): the link in invitations and the update's default download
const string download = "/api/appupdate/download";
// Built at request time from the first address the server listens on.
string DownloadLink() => app.Urls.First() + download;

// The contact invitation page: one invitation per number, with the link the app's own invitations carry; only for the
// caller's device (X-Device-Id) when it is bound to a user
Run("/api/sms/send/invitations", async (C c, Invitations m) =>
{
	// UserBind must be exactly true; false or null refuses the whole request before any message
	// goes out.
	if ((await c.run(new Mobile_Device_Exists_Model { DeviceId = m.DeviceId })).UserBind != true)
		throw new InvalidOperationException("Устройство не зарегистрировано");
	var link = DownloadLink();
	// A missing list sends nothing and replies 0; a number listed twice is messaged twice.
	foreach (var phone in m.PhoneNumbers ?? [])
		sms.Send(phone, "Приглашаем вас установить наше приложение! Скачайте по ссылке: " + link);
	// The count of numbers given, not of messages known to arrive.
	return m.PhoneNumbers?.Length ?? 0;
});

// The app's update, from the settings AppUpdate: the check answers the published version (Version, BuildNumber,
// ReleaseNotes, IsMandatory, ReleaseDate, DownloadUrl, by default this server's download) as the reply's Data and, for the
// update widget that reads the raw AppUpdateInfo, at its top too; the download sends the package file AppUpdate:File.
app.MapPost("/api/appupdate/check", () =>
{
	// The section is read anew on every check.
	var update = app.Configuration.GetSection("AppUpdate").Get<AppUpdate>()!;
	// A configured DownloadUrl is kept; only when absent does this server's download stand in.
	update.DownloadUrl ??= DownloadLink();
	var reply = JsonSerializer.SerializeToNode(update, json)!.AsObject();
	// DeepClone because a JSON node can belong to one parent only; adding the same node again
	// would throw.
	reply["Data"] = reply.DeepClone();
	// Results is added after the copy, so Data holds no Results of its own.
	reply["Results"] = JsonSerializer.SerializeToNode(new[] { new Result(2, null) }, json);
	return Results.Json(reply, json);
});
// A GET, so a plain link opens it; the phone always gets the name LordaVel.apk whatever the file
// is called on disk.
app.MapGet(download, () => Results.File(Path.Combine(AppContext.BaseDirectory, app.Configuration["AppUpdate:File"]!),
	"application/vnd.android.package-archive", "LordaVel.apk"));

app.Run();

/// <summary>
/// The reply shape the app reads: Code 2 is success, 0 an error with its message in Text.
/// </summary>
record Reply(object? Data, Result[] Results);
record Result(int Code, string? Text);
/// <summary>
/// DeviceId comes from the X-Device-Id header, filled in by Post.
/// </summary>
class Invitations { public string? DeviceId { get; set; } public string[]? PhoneNumbers { get; set; } }
/// <summary>
/// Bound from the AppUpdate settings section by property name and serialized with those same names.
/// </summary>
class AppUpdate
{
	public string? Version { get; set; }
	public int BuildNumber { get; set; }
	public string? ReleaseNotes { get; set; }
	public bool IsMandatory { get; set; }
	public DateTime ReleaseDate { get; set; }
	public string? DownloadUrl { get; set; }
}
