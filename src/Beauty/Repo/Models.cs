// The Mobile_* model and result classes, printed by Zenvevel's RepoGenerator.RepoClassPrinter.PrintModel
// from Sql/Mobile/<Table>/<Method>.sql, in the generator's order (Base.cs holds the run methods).
namespace Beauty;

/// <summary>
/// The body of /api/bookingcart/create/4/master. /api/bookingcart/create/4/service uses the same
/// shape, but builds a new instance from it in two steps within one transaction.
/// </summary>
public class Mobile_BookingCart_Create_Model
{
    public string? DeviceId { get; set; }
    /// <summary>
    /// In the create/4/service route, this value, SlotId and DeviceId are copied into the first
    /// step's model.
    /// </summary>
    public Guid? MasterId { get; set; }
    public Guid? UserId { get; set; }
    public Guid? SlotId { get; set; }
    public string? Phone { get; set; }
    public bool? Male { get; set; }
    public string? Alias { get; set; }
    public DateTime? DateStart { get; set; }
    /// <summary>
    /// Read as TimeSpan text, for example "01:30:00" for an hour and a half. The create/4/service
    /// route sets it to TimeSpan.Zero, so the services step supplies the duration.
    /// </summary>
    public TimeSpan? Duration { get; set; }
    /// <summary>
    /// There is no initializer, so this is null when the body omits it. The create/4/service route
    /// gives the cart an empty array and passes the caller's list to the services step.
    /// </summary>
    public Guid?[] ServiceIds { get; set; }
}

/// <summary>
/// The create/4/service route reads BookingCartId from the cart it creates and returns that cart as
/// the reply's Data.
/// </summary>
public class Mobile_BookingCart_Create_Result
{
    public Guid? BookingCartId { get; set; }
}

/// <summary>
/// Shared by /api/bookingcart/list/4/home and /api/bookingcart/list/4/master, so the two routes
/// differ only by path.
/// </summary>
public class Mobile_BookingCart_List_Model
{
    public string? DeviceId { get; set; }
    public Guid? UserId { get; set; }
}

public class Mobile_BookingCart_List_Result
{
    public Guid? BookingCartId { get; set; }
    public DateTime? DateStart { get; set; }
    public TimeSpan? Duration { get; set; }
    public float? Price { get; set; }
    public string? ServiceName { get; set; }
    public bool? IsMaster { get; set; }
    public string? UserName { get; set; }
}

/// <summary>
/// The body of /api/bookingcart/read. DeviceId, like every DeviceId here that the server's Post
/// fills, is overwritten with the X-Device-Id header, or with null when that header is absent.
/// </summary>
public class Mobile_BookingCart_Read_Model
{
    public Guid? BookingCartId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_BookingCart_Read_Services_Result
{
    public Guid? ServiceId { get; set; }
    public string? Name { get; set; }
    public float? Price { get; set; }
    public TimeSpan? Duration { get; set; }
}

public class Mobile_BookingCart_Read_PrevSlot_Result
{
    public Guid? SlotId { get; set; }
    public DateTime? DateStart { get; set; }
    public DateTime? DateEnd { get; set; }
}

public class Mobile_BookingCart_Read_NextSlot_Result
{
    public Guid? SlotId { get; set; }
    public DateTime? DateStart { get; set; }
    public DateTime? DateEnd { get; set; }
}

/// <summary>
/// Services, PrevSlot and NextSlot are nested objects in the reply's JSON, and each is null when
/// the operation sets none.
/// </summary>
public class Mobile_BookingCart_Read_Result
{
    public Guid? BookingCartId { get; set; }
    public Guid? ClientId { get; set; }
    public string? ClientName { get; set; }
    public DateTime? DateStart { get; set; }
    public TimeSpan? Duration { get; set; }
    public float? Price { get; set; }
    public bool? Active { get; set; }
    public Mobile_BookingCart_Read_Services_Result[]? Services { get; set; }
    public Mobile_BookingCart_Read_PrevSlot_Result? PrevSlot { get; set; }
    public Mobile_BookingCart_Read_NextSlot_Result? NextSlot { get; set; }
}

/// <summary>
/// The body of /api/bookingcart/update/4/master; BookingCartId selects the cart.
/// </summary>
public class Mobile_BookingCart_Update_Model
{
    public Guid? SlotId { get; set; }
    public DateTime? DateStart { get; set; }
    public bool? Active { get; set; }
    public Guid? BookingCartId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_BookingCart_Update_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// Built only inside the create/4/service route and never read from a body. That is why the route
/// copies DeviceId in itself: Post fills it only on the endpoint's own model.
/// </summary>
public class Mobile_BookingService_Create4BookingCart_Model
{
    public Guid? BookingCartId { get; set; }
    public Guid?[] ServiceIds { get; set; }
    public string? DeviceId { get; set; }
}

/// <summary>
/// The create/4/service route awaits this step but does not return its result.
/// </summary>
public class Mobile_BookingService_Create4BookingCart_Result
{
    public Guid? Id { get; set; }
    public Guid? ServiceId { get; set; }
}

/// <summary>
/// The body of /api/category/create. Property names are matched as declared, because the server's
/// JSON options set no naming policy.
/// </summary>
public class Mobile_Category_Create_Model
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Category_Create_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// The body of /api/category/delete; CategoryId selects the row.
/// </summary>
public class Mobile_Category_Delete_Model
{
    public Guid? CategoryId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Category_Delete_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// Only DeviceId comes from the caller, so an empty body is enough: Post then starts from a new
/// instance.
/// </summary>
public class Mobile_Category_List_Model
{
    public string? DeviceId { get; set; }
}

public class Mobile_Category_List_Result
{
    public Guid? CategoryId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
}

/// <summary>
/// With no DeviceId property, Post sets nothing from the header. A body of {} or no body gives the
/// same empty model.
/// </summary>
public class Mobile_Category_List4Service_Model
{
}

public class Mobile_Category_List4Service_Result
{
    public Guid? CategoryId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
}

/// <summary>
/// The body of /api/category/read.
/// </summary>
public class Mobile_Category_Read_Model
{
    public Guid? CategoryId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Category_Read_Result
{
    public Guid? CategoryId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
}

/// <summary>
/// The body of /api/category/update; CategoryId selects the row, and Name and Description carry the
/// new values.
/// </summary>
public class Mobile_Category_Update_Model
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public Guid? CategoryId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Category_Update_Result
{
    public Guid? Id { get; set; }
}

public class Mobile_Contact_Create4Client_Model
{
    public Guid? MasterId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Contact_Create4Client_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// The body of /api/contact/create/4/master; the caller's device comes from the header.
/// </summary>
public class Mobile_Contact_Create4Master_Model
{
    public string? Phone { get; set; }
    public bool? Male { get; set; }
    public string? Alias { get; set; }
    public string? Comment { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Contact_Create4Master_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// The body of /api/contact/list/4/coming. Its result has the same fields as the List4Master
/// result.
/// </summary>
public class Mobile_Contact_List4Coming_Model
{
    public string? DeviceId { get; set; }
}

public class Mobile_Contact_List4Coming_Result
{
    public Guid? UserId { get; set; }
    public string? Phone { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public bool? Male { get; set; }
    /// <summary>
    /// A TimeSpan offset written as text, for example "03:00:00".
    /// </summary>
    public TimeSpan? TimeZone { get; set; }
    public string? Alias { get; set; }
    public bool? BlackList { get; set; }
}

public class Mobile_Contact_List4Master_Model
{
    public string? DeviceId { get; set; }
}

public class Mobile_Contact_List4Master_Result
{
    public Guid? UserId { get; set; }
    public string? Phone { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public bool? Male { get; set; }
    public TimeSpan? TimeZone { get; set; }
    public string? Alias { get; set; }
    public bool? BlackList { get; set; }
}

/// <summary>
/// The body of /api/contact/read/4/master; UserId names the contact.
/// </summary>
public class Mobile_Contact_Read4Master_Model
{
    public Guid? UserId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Contact_Read4Master_Result
{
    public Guid? UserId { get; set; }
    public string? Alias { get; set; }
    public bool? BlackList { get; set; }
    public string? Comment { get; set; }
    public string? Phone { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public bool? Male { get; set; }
    public bool? HasApp { get; set; }
}

/// <summary>
/// The body of /api/contact/update/4/master; UserId selects the contact.
/// </summary>
public class Mobile_Contact_Update4Master_Model
{
    public string? Alias { get; set; }
    public bool? BlackList { get; set; }
    public string? Comment { get; set; }
    public Guid? UserId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Contact_Update4Master_Result
{
    public Guid? Id { get; set; }
}

public class Mobile_Device_Create_Model
{
    public string? DeviceId { get; set; }
}

public class Mobile_Device_Create_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// The body of /api/device/check. /api/sms/send/invitations also builds one, with the caller's
/// DeviceId.
/// </summary>
public class Mobile_Device_Exists_Model
{
    public string? DeviceId { get; set; }
}

public class Mobile_Device_Exists_Result
{
    public bool? Exists { get; set; }
    /// <summary>
    /// The invitations route rejects the caller unless this is exactly true, so null and false both
    /// end in a Code 0 reply.
    /// </summary>
    public bool? UserBind { get; set; }
}

public class Mobile_Device_GetFcmToken_ByUserId_Model
{
    public Guid? UserId { get; set; }
}

public class Mobile_Device_GetFcmToken_ByUserId_Result
{
    public string? FcmToken { get; set; }
}

/// <summary>
/// The body of /api/device/set/fcmtoken.
/// </summary>
public class Mobile_Device_SetFcmToken_Model
{
    public string? FcmToken { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Device_SetFcmToken_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// CategoryId names the category the new group goes under.
/// </summary>
public class Mobile_Group_Create_Model
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public Guid? CategoryId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Group_Create_Result
{
    public Guid? Id { get; set; }
}

public class Mobile_Group_Delete_Model
{
    public Guid? GroupId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Group_Delete_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// The body of /api/group/list, filtered by CategoryId.
/// </summary>
public class Mobile_Group_List_Model
{
    public Guid? CategoryId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Group_List_Result
{
    public Guid? GroupId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
}

/// <summary>
/// This has no DeviceId, so the header never reaches /api/group/list/4/service.
/// </summary>
public class Mobile_Group_List4Service_Model
{
    public Guid? CategoryId { get; set; }
}

public class Mobile_Group_List4Service_Result
{
    public Guid? GroupId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
}

public class Mobile_Group_Read_Model
{
    public Guid? GroupId { get; set; }
    public string? DeviceId { get; set; }
}

/// <summary>
/// Unlike the list result, this also returns the group's CategoryId.
/// </summary>
public class Mobile_Group_Read_Result
{
    public Guid? GroupId { get; set; }
    public Guid? CategoryId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
}

/// <summary>
/// The body of /api/group/update; CategoryId is not part of it.
/// </summary>
public class Mobile_Group_Update_Model
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public Guid? GroupId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Group_Update_Result
{
    public Guid? Id { get; set; }
}

public class Mobile_Master_GetBySlotId_Model
{
    public Guid? SlotId { get; set; }
}

public class Mobile_Master_GetBySlotId_Result
{
    public Guid? MasterId { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
}

/// <summary>
/// The body of /api/master/list/4/service; GroupId is the only input, and no DeviceId is taken.
/// </summary>
public class Mobile_Master_List4Service_Model
{
    public Guid? GroupId { get; set; }
}

public class Mobile_Master_List4Service_Result
{
    public Guid? MasterId { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public bool? Male { get; set; }
}

/// <summary>
/// The body of /api/master/read/4/service.
/// </summary>
public class Mobile_Master_Read4Service_Model
{
    public Guid? MasterId { get; set; }
}

public class Mobile_Master_Read4Service_Result
{
    public Guid? MasterId { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
}

public class Mobile_Master_SetService_Model
{
    public Guid? ServiceId { get; set; }
    public bool? Active { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Master_SetService_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// The body of /api/profile/get/master; an empty body works, because only the header is used.
/// </summary>
public class Mobile_Profile_GetMaster_Model
{
    public string? DeviceId { get; set; }
}

public class Mobile_Profile_GetMaster_Result
{
    public bool? IsMaster { get; set; }
}

/// <summary>
/// The body of /api/profile/set/master; IsMaster is the flag to store.
/// </summary>
public class Mobile_Profile_SetMaster_Model
{
    public bool? IsMaster { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Profile_SetMaster_Result
{
    public bool? Success { get; set; }
}

public class Mobile_RenderedCart_Create_Model
{
    public float? Price { get; set; }
    public string? Comment { get; set; }
    public Guid? BookingCartId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_RenderedCart_Create_Result
{
    public Guid? Id { get; set; }
}

public class Mobile_RenderedCart_Read_Model
{
    public Guid? RenderedCartId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_RenderedCart_Read_Result
{
    public Guid? RenderedCartId { get; set; }
    public Guid? BookingCartId { get; set; }
    public Guid? ClientId { get; set; }
    public string? ClientName { get; set; }
    public DateTime? DateStart { get; set; }
    public TimeSpan? Duration { get; set; }
    public float? Price { get; set; }
    public string? Comment { get; set; }
}

public class Mobile_RenderedService_Create4RenderedCart_Model
{
    public Guid? RenderedCartId { get; set; }
    public Guid?[] ServiceIds { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_RenderedService_Create4RenderedCart_Result
{
    public Guid? Id { get; set; }
    public Guid? ServiceId { get; set; }
}

/// <summary>
/// The body of /api/service/create; GroupId names the parent group.
/// </summary>
public class Mobile_Service_Create_Model
{
    public Guid? GroupId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? Information { get; set; }
    public float? Price { get; set; }
    public TimeSpan? Duration { get; set; }
    public bool? Active { get; set; }
    public string? DeviceId { get; set; }
}

/// <summary>
/// The reply's Data carries both ServiceId and LinkId.
/// </summary>
public class Mobile_Service_Create_Result
{
    public Guid? ServiceId { get; set; }
    public Guid? LinkId { get; set; }
}

/// <summary>
/// The body of /api/service/delete.
/// </summary>
public class Mobile_Service_Delete_Model
{
    public Guid? ServiceId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Service_Delete_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// The body of /api/service/list, filtered by GroupId.
/// </summary>
public class Mobile_Service_List_Model
{
    public string? DeviceId { get; set; }
    public Guid? GroupId { get; set; }
}

public class Mobile_Service_List_Result
{
    public Guid? ServiceId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public float? Price { get; set; }
    public TimeSpan? Duration { get; set; }
    public bool? Active { get; set; }
}

/// <summary>
/// Shared by /api/service/list/4/service and /api/service/list/4/master, so both routes run the
/// same operation.
/// </summary>
public class Mobile_Service_List4Service_Model
{
    public Guid? MasterId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Service_List4Service_Result
{
    public Guid? ServiceId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public float? Price { get; set; }
    public TimeSpan? Duration { get; set; }
}

/// <summary>
/// The body of /api/service/read.
/// </summary>
public class Mobile_Service_Read_Model
{
    public string? DeviceId { get; set; }
    public Guid? ServiceId { get; set; }
}

public class Mobile_Service_Read_Result
{
    public Guid? ServiceId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? Information { get; set; }
    public float? Price { get; set; }
    public TimeSpan? Duration { get; set; }
    public bool? Active { get; set; }
}

/// <summary>
/// The body of /api/service/update; ServiceId selects the row.
/// </summary>
public class Mobile_Service_Update_Model
{
    public string? DeviceId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? Information { get; set; }
    public float? Price { get; set; }
    public TimeSpan? Duration { get; set; }
    public Guid? ServiceId { get; set; }
    public bool? Active { get; set; }
}

public class Mobile_Service_Update_Result
{
    public Guid? Id { get; set; }
    public Guid? ServiceId { get; set; }
    public Guid? LinkId { get; set; }
}

/// <summary>
/// The body of /api/slot/clear/4/master.
/// </summary>
public class Mobile_Slot_Clear4Master_Model
{
    public Guid? MasterId { get; set; }
    public string? DeviceId { get; set; }
    public DateTime? DateStart { get; set; }
}

public class Mobile_Slot_Clear4Master_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// The body of /api/slot/copy. Dates are read as ISO 8601 text.
/// </summary>
public class Mobile_Slot_Copy_Model
{
    public DateTime? ToDate { get; set; }
    public DateTime? FromDate { get; set; }
    public string? DeviceId { get; set; }
}

/// <summary>
/// The copy replies with the Id and times of each row it returns.
/// </summary>
public class Mobile_Slot_Copy_Result
{
    public Guid? Id { get; set; }
    public DateTime? DateStart { get; set; }
    public DateTime? DateEnd { get; set; }
}

/// <summary>
/// The body of /api/slot/create.
/// </summary>
public class Mobile_Slot_Create_Model
{
    public DateTime? DateStart { get; set; }
    public DateTime? DateEnd { get; set; }
    public bool? Active { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Slot_Create_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// The body of /api/slot/delete.
/// </summary>
public class Mobile_Slot_Delete_Model
{
    public Guid? SlotId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Slot_Delete_Result
{
    public Guid? Id { get; set; }
}

public class Mobile_Slot_GetNextSlot_Model
{
    public Guid? SlotId { get; set; }
}

public class Mobile_Slot_GetNextSlot_Result
{
    public Guid? SlotId { get; set; }
    public DateTime? DateStart { get; set; }
    public DateTime? DateEnd { get; set; }
}

public class Mobile_Slot_GetPrevSlot_Model
{
    public Guid? SlotId { get; set; }
}

public class Mobile_Slot_GetPrevSlot_Result
{
    public Guid? SlotId { get; set; }
    public DateTime? DateStart { get; set; }
    public DateTime? DateEnd { get; set; }
}

/// <summary>
/// Shared by /api/slot/list and /api/slot/list/4/master.
/// </summary>
public class Mobile_Slot_List_Model
{
    public Guid? MasterId { get; set; }
    public string? DeviceId { get; set; }
    public DateTime? Date { get; set; }
}

public class Mobile_Slot_List_Result
{
    public Guid? SlotId { get; set; }
    public DateTime? DateStart { get; set; }
    public DateTime? DateEnd { get; set; }
    public bool? Active { get; set; }
    public bool? IsBooking { get; set; }
    public string? UserName { get; set; }
}

/// <summary>
/// The body of /api/slot/list/4/service. With no DeviceId, it takes only MasterId and Date.
/// </summary>
public class Mobile_Slot_List4Service_Model
{
    public Guid? MasterId { get; set; }
    public DateTime? Date { get; set; }
}

public class Mobile_Slot_List4Service_Result
{
    public Guid? SlotId { get; set; }
    public DateTime? DateStart { get; set; }
    public DateTime? DateEnd { get; set; }
}

public class Mobile_Slot_Read_Model
{
    public Guid? SlotId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Slot_Read_Result
{
    public Guid? Id { get; set; }
    public DateTime? DateStart { get; set; }
    public DateTime? DateEnd { get; set; }
    public bool? Active { get; set; }
}

/// <summary>
/// /api/slot/read is bound to this model.
/// </summary>
public class Mobile_Slot_Read4Master_Model
{
    public Guid? SlotId { get; set; }
    public string? DeviceId { get; set; }
}

/// <summary>
/// Carries both DateStart/DateEnd and SlotDateStart/SlotDateEnd pairs, along with the booking's
/// user and BookingCartId.
/// </summary>
public class Mobile_Slot_Read4Master_Result
{
    public Guid? Id { get; set; }
    public DateTime? DateStart { get; set; }
    public DateTime? DateEnd { get; set; }
    public bool? Active { get; set; }
    public Guid? UserId { get; set; }
    public string? UserFirstName { get; set; }
    public string? UserLastName { get; set; }
    public Guid? BookingCartId { get; set; }
    public DateTime? SlotDateStart { get; set; }
    public DateTime? SlotDateEnd { get; set; }
}

/// <summary>
/// The body of /api/slot/update; SlotId selects the slot.
/// </summary>
public class Mobile_Slot_Update_Model
{
    public DateTime? DateStart { get; set; }
    public DateTime? DateEnd { get; set; }
    public bool? Active { get; set; }
    public Guid? SlotId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_Slot_Update_Result
{
    public Guid? Id { get; set; }
}

/// <summary>
/// The body of /api/user/create. TimeZone is TimeSpan text, and negative offsets take a leading
/// minus, for example "-05:00:00".
/// </summary>
public class Mobile_User_Create_Model
{
    public string? PhoneNumber { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public bool? Male { get; set; }
    public TimeSpan? TimeZone { get; set; }
    public string? DeviceId { get; set; }
}

/// <summary>
/// This result also returns a DeviceId alongside the new UserId.
/// </summary>
public class Mobile_User_Create_Result
{
    public Guid? UserId { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_User_Create4Master_Model
{
    public string? PhoneNumber { get; set; }
    public bool? Male { get; set; }
}

public class Mobile_User_Create4Master_Result
{
    public Guid? UserId { get; set; }
}

public class Mobile_User_Exists_Model
{
    public string? PhoneNumber { get; set; }
}

public class Mobile_User_Exists_Result
{
    public bool? Exists { get; set; }
    public Guid? UserId { get; set; }
}

public class Mobile_User_GetByDeviceId_Model
{
    public string? DeviceId { get; set; }
}

public class Mobile_User_GetByDeviceId_Result
{
    public Guid? UserId { get; set; }
    public bool? IsMaster { get; set; }
}

public class Mobile_User_Read_Model
{
    public Guid? UserId { get; set; }
}

public class Mobile_User_Read_Result
{
    public Guid? UserId { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public string? PhoneNumber { get; set; }
    public bool? Male { get; set; }
    public TimeSpan? TimeZone { get; set; }
    public bool? IsMaster { get; set; }
}

public class Mobile_User_Update_Model
{
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public bool? Male { get; set; }
    public TimeSpan? TimeZone { get; set; }
    public string? DeviceId { get; set; }
}

public class Mobile_User_Update_Result
{
    public Guid? Id { get; set; }
}
