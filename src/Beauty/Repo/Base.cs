using Zenvevel.Postgres;
using Npgsql;
using System.Data.Common;

#nullable enable

namespace Beauty;

/// <summary>
/// Every method here is an extension overload named run on NpgsqlCommand. The compile-time type of
/// the model chooses the overload, and with it the SQL script. A new script therefore needs its own
/// model type and its own overload. The caller owns the command and its connection: nothing here
/// opens, closes or disposes them. Npgsql requires the connection to be open before
/// ExecuteReaderAsync is called.
/// </summary>
public static class BaseRepo
{
	/// <summary>
	/// Every method below follows this template: pick the script by file name, bind the model as
	/// parameters, execute, map the result and return it. The file name is a plain string, so a
	/// misspelt or renamed script is only found when the method runs, not at compile time. await
	/// using disposes the reader when the method returns, after the result has been read. Npgsql
	/// allows one open reader per connection, so the connection is free for the next command once
	/// this returns. Script errors and cancellation through cancel are not caught here and reach
	/// the caller.
	/// </summary>
	public static async Task<Mobile_BookingCart_Create_Result> run(
		this NpgsqlCommand cmd, Mobile_BookingCart_Create_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_BookingCart_Create.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_BookingCart_Create_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_BookingCart_Create_Result result
			= await reader.GetFirst<Mobile_BookingCart_Create_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns every row from Mobile_BookingCart_List.sql as an array instead of one object.
	/// Callers iterate the result and should not assume it holds a single cart.
	/// </summary>
	public static async Task<Mobile_BookingCart_List_Result[]> run(
		this NpgsqlCommand cmd, Mobile_BookingCart_List_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_BookingCart_List.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_BookingCart_List_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_BookingCart_List_Result[] result
			= await reader.GetArray<Mobile_BookingCart_List_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Unlike the other methods, this one builds one composite result from four reads of the same
	/// reader. The order of those reads below is a contract with Mobile_BookingCart_Read.sql.
	/// </summary>
	public static async Task<Mobile_BookingCart_Read_Result> run(
		this NpgsqlCommand cmd, Mobile_BookingCart_Read_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_BookingCart_Read.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_BookingCart_Read_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_BookingCart_Read_Result result
			= await reader.GetFirst<Mobile_BookingCart_Read_Result>(
				cancel);

		#region Read: Services

		#region Подготовить массив

		// Mobile_BookingCart_Read.sql returns several result sets, and they are all read from this
		// one reader in sequence: cart row, services, previous slot, next slot. If the order
		// changes here or in the script but not in both, one set's columns get mapped onto the
		// wrong type.
		Mobile_BookingCart_Read_Services_Result[] 
			result_Services
				= await reader.GetArray<Mobile_BookingCart_Read_Services_Result>(
					cancel);

		#endregion Подготовить массив

		#region Присвоить массив

		// Services can only be attached once both the cart object from the first result set and
		// the array from the second have been read.
		result.Services = result_Services;
		
		#endregion Присвоить массив

		#endregion Read: Services

		#region Read: PrevSlot

		#region Подготовить объект

		// Declared nullable, unlike the cart row, so code that uses PrevSlot has to allow for
		// null.
		Mobile_BookingCart_Read_PrevSlot_Result?
			result_PrevSlot
				= await reader.GetFirst<Mobile_BookingCart_Read_PrevSlot_Result>(
					cancel);

		#endregion Подготовить объект

		#region Присвоить объект

		result.PrevSlot = result_PrevSlot;

		#endregion Присвоить объект

		#endregion Read: PrevSlot

		#region Read: NextSlot

		#region Подготовить объект

		// This is the last of the four result sets. Like PrevSlot it is declared nullable, so
		// NextSlot can be null in the returned cart.
		Mobile_BookingCart_Read_NextSlot_Result?
			result_NextSlot
				= await reader.GetFirst<Mobile_BookingCart_Read_NextSlot_Result>(
					cancel);

		#endregion Подготовить объект

		#region Присвоить объект

		result.NextSlot = result_NextSlot;

		#endregion Присвоить объект

		#endregion Read: NextSlot

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns a single Mobile_BookingCart_Update_Result. The script is paired with this model type
	/// only, so other update shapes need their own overload.
	/// </summary>
	public static async Task<Mobile_BookingCart_Update_Result> run(
		this NpgsqlCommand cmd, Mobile_BookingCart_Update_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_BookingCart_Update.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_BookingCart_Update_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_BookingCart_Update_Result result
			= await reader.GetFirst<Mobile_BookingCart_Update_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Unlike the single-object Create methods, this returns an array, so the script can report
	/// several booking services from one call.
	/// </summary>
	public static async Task<Mobile_BookingService_Create4BookingCart_Result[]> run(
		this NpgsqlCommand cmd, Mobile_BookingService_Create4BookingCart_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_BookingService_Create4BookingCart.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_BookingService_Create4BookingCart_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_BookingService_Create4BookingCart_Result[] result
			= await reader.GetArray<Mobile_BookingService_Create4BookingCart_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Category_Create.sql. Under #nullable enable the return type
	/// is non-nullable, so callers get no compiler warning about null here.
	/// </summary>
	public static async Task<Mobile_Category_Create_Result> run(
		this NpgsqlCommand cmd, Mobile_Category_Create_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Category_Create.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Category_Create_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Category_Create_Result result
			= await reader.GetFirst<Mobile_Category_Create_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns a result object, not a row count, so any outcome flags the caller needs must come
	/// from columns in Mobile_Category_Delete.sql.
	/// </summary>
	public static async Task<Mobile_Category_Delete_Result> run(
		this NpgsqlCommand cmd, Mobile_Category_Delete_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Category_Delete.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Category_Delete_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Category_Delete_Result result
			= await reader.GetFirst<Mobile_Category_Delete_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns an array of categories. The shape of each element must match the columns of
	/// Mobile_Category_List.sql.
	/// </summary>
	public static async Task<Mobile_Category_List_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Category_List_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Category_List.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Category_List_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Category_List_Result[] result
			= await reader.GetArray<Mobile_Category_List_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Separate from the plain category list: this uses its own model and script, so its filters
	/// and columns can differ from Mobile_Category_List.sql.
	/// </summary>
	public static async Task<Mobile_Category_List4Service_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Category_List4Service_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Category_List4Service.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Category_List4Service_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Category_List4Service_Result[] result
			= await reader.GetArray<Mobile_Category_List4Service_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one category object. Unlike BookingCart_Read, only the first result set is read
	/// here, so any extra sets the script returns are not mapped.
	/// </summary>
	public static async Task<Mobile_Category_Read_Result> run(
		this NpgsqlCommand cmd, Mobile_Category_Read_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Category_Read.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Category_Read_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Category_Read_Result result
			= await reader.GetFirst<Mobile_Category_Read_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns a single object from Mobile_Category_Update.sql. It shares the template with the
	/// other update methods, and only the file name and the types differ.
	/// </summary>
	public static async Task<Mobile_Category_Update_Result> run(
		this NpgsqlCommand cmd, Mobile_Category_Update_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Category_Update.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Category_Update_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Category_Update_Result result
			= await reader.GetFirst<Mobile_Category_Update_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Client and master contact creation are separate overloads with separate scripts. The model
	/// type passed in decides which script runs.
	/// </summary>
	public static async Task<Mobile_Contact_Create4Client_Result> run(
		this NpgsqlCommand cmd, Mobile_Contact_Create4Client_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Contact_Create4Client.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Contact_Create4Client_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Contact_Create4Client_Result result
			= await reader.GetFirst<Mobile_Contact_Create4Client_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Counterpart of the client overload above. Passing a Mobile_Contact_Create4Master_Model is
	/// what selects Mobile_Contact_Create4Master.sql.
	/// </summary>
	public static async Task<Mobile_Contact_Create4Master_Result> run(
		this NpgsqlCommand cmd, Mobile_Contact_Create4Master_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Contact_Create4Master.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Contact_Create4Master_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Contact_Create4Master_Result result
			= await reader.GetFirst<Mobile_Contact_Create4Master_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns an array, so the script can yield any number of contacts.
	/// </summary>
	public static async Task<Mobile_Contact_List4Coming_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Contact_List4Coming_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Contact_List4Coming.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Contact_List4Coming_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Contact_List4Coming_Result[] result
			= await reader.GetArray<Mobile_Contact_List4Coming_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns an array of contacts for the master variant. Its element type is distinct from the
	/// List4Coming result, so the two scripts can return different columns.
	/// </summary>
	public static async Task<Mobile_Contact_List4Master_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Contact_List4Master_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Contact_List4Master.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Contact_List4Master_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Contact_List4Master_Result[] result
			= await reader.GetArray<Mobile_Contact_List4Master_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one contact object from Mobile_Contact_Read4Master.sql.
	/// </summary>
	public static async Task<Mobile_Contact_Read4Master_Result> run(
		this NpgsqlCommand cmd, Mobile_Contact_Read4Master_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Contact_Read4Master.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Contact_Read4Master_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Contact_Read4Master_Result result
			= await reader.GetFirst<Mobile_Contact_Read4Master_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Contact_Update4Master.sql.
	/// </summary>
	public static async Task<Mobile_Contact_Update4Master_Result> run(
		this NpgsqlCommand cmd, Mobile_Contact_Update4Master_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Contact_Update4Master.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Contact_Update4Master_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Contact_Update4Master_Result result
			= await reader.GetFirst<Mobile_Contact_Update4Master_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Device_Create.sql.
	/// </summary>
	public static async Task<Mobile_Device_Create_Result> run(
		this NpgsqlCommand cmd, Mobile_Device_Create_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Device_Create.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Device_Create_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Device_Create_Result result
			= await reader.GetFirst<Mobile_Device_Create_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// The answer comes back as a Mobile_Device_Exists_Result object rather than a plain bool, so
	/// callers read it from that object's members.
	/// </summary>
	public static async Task<Mobile_Device_Exists_Result> run(
		this NpgsqlCommand cmd, Mobile_Device_Exists_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Device_Exists.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Device_Exists_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Device_Exists_Result result
			= await reader.GetFirst<Mobile_Device_Exists_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object. Its return type is non-nullable, like the other single-object methods,
	/// so a missing device produces no compiler warning here.
	/// </summary>
	public static async Task<Mobile_Device_GetFcmToken_ByUserId_Result> run(
		this NpgsqlCommand cmd, Mobile_Device_GetFcmToken_ByUserId_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Device_GetFcmToken_ByUserId.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Device_GetFcmToken_ByUserId_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Device_GetFcmToken_ByUserId_Result result
			= await reader.GetFirst<Mobile_Device_GetFcmToken_ByUserId_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Device_SetFcmToken.sql. The token travels in the model, not
	/// as a separate argument.
	/// </summary>
	public static async Task<Mobile_Device_SetFcmToken_Result> run(
		this NpgsqlCommand cmd, Mobile_Device_SetFcmToken_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Device_SetFcmToken.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Device_SetFcmToken_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Device_SetFcmToken_Result result
			= await reader.GetFirst<Mobile_Device_SetFcmToken_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Group_Create.sql.
	/// </summary>
	public static async Task<Mobile_Group_Create_Result> run(
		this NpgsqlCommand cmd, Mobile_Group_Create_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Group_Create.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Group_Create_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Group_Create_Result result
			= await reader.GetFirst<Mobile_Group_Create_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Group_Delete.sql.
	/// </summary>
	public static async Task<Mobile_Group_Delete_Result> run(
		this NpgsqlCommand cmd, Mobile_Group_Delete_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Group_Delete.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Group_Delete_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Group_Delete_Result result
			= await reader.GetFirst<Mobile_Group_Delete_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns an array, and each element must match the columns of Mobile_Group_List.sql.
	/// </summary>
	public static async Task<Mobile_Group_List_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Group_List_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Group_List.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Group_List_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Group_List_Result[] result
			= await reader.GetArray<Mobile_Group_List_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// This has its own model and script, separate from Mobile_Group_List, so the two lists can
	/// differ in filters and columns.
	/// </summary>
	public static async Task<Mobile_Group_List4Service_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Group_List4Service_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Group_List4Service.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Group_List4Service_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Group_List4Service_Result[] result
			= await reader.GetArray<Mobile_Group_List4Service_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one group object. Only the first result set is mapped.
	/// </summary>
	public static async Task<Mobile_Group_Read_Result> run(
		this NpgsqlCommand cmd, Mobile_Group_Read_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Group_Read.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Group_Read_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Group_Read_Result result
			= await reader.GetFirst<Mobile_Group_Read_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Group_Update.sql.
	/// </summary>
	public static async Task<Mobile_Group_Update_Result> run(
		this NpgsqlCommand cmd, Mobile_Group_Update_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Group_Update.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Group_Update_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Group_Update_Result result
			= await reader.GetFirst<Mobile_Group_Update_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object, so the script is expected to produce a single master for the slot given
	/// in the model.
	/// </summary>
	public static async Task<Mobile_Master_GetBySlotId_Result> run(
		this NpgsqlCommand cmd, Mobile_Master_GetBySlotId_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Master_GetBySlotId.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Master_GetBySlotId_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Master_GetBySlotId_Result result
			= await reader.GetFirst<Mobile_Master_GetBySlotId_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns an array, so the script can yield several masters.
	/// </summary>
	public static async Task<Mobile_Master_List4Service_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Master_List4Service_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Master_List4Service.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Master_List4Service_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Master_List4Service_Result[] result
			= await reader.GetArray<Mobile_Master_List4Service_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Master_Read4Service.sql.
	/// </summary>
	public static async Task<Mobile_Master_Read4Service_Result> run(
		this NpgsqlCommand cmd, Mobile_Master_Read4Service_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Master_Read4Service.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Master_Read4Service_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Master_Read4Service_Result result
			= await reader.GetFirst<Mobile_Master_Read4Service_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Master_SetService.sql.
	/// </summary>
	public static async Task<Mobile_Master_SetService_Result> run(
		this NpgsqlCommand cmd, Mobile_Master_SetService_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Master_SetService.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Master_SetService_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Master_SetService_Result result
			= await reader.GetFirst<Mobile_Master_SetService_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Profile_GetMaster.sql.
	/// </summary>
	public static async Task<Mobile_Profile_GetMaster_Result> run(
		this NpgsqlCommand cmd, Mobile_Profile_GetMaster_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Profile_GetMaster.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Profile_GetMaster_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Profile_GetMaster_Result result
			= await reader.GetFirst<Mobile_Profile_GetMaster_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Profile_SetMaster.sql. It is the write counterpart of
	/// GetMaster above, with its own model and result types.
	/// </summary>
	public static async Task<Mobile_Profile_SetMaster_Result> run(
		this NpgsqlCommand cmd, Mobile_Profile_SetMaster_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Profile_SetMaster.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Profile_SetMaster_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Profile_SetMaster_Result result
			= await reader.GetFirst<Mobile_Profile_SetMaster_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_RenderedCart_Create.sql. Services are created through the
	/// separate Create4RenderedCart overload, not by this call.
	/// </summary>
	public static async Task<Mobile_RenderedCart_Create_Result> run(
		this NpgsqlCommand cmd, Mobile_RenderedCart_Create_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_RenderedCart_Create.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_RenderedCart_Create_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_RenderedCart_Create_Result result
			= await reader.GetFirst<Mobile_RenderedCart_Create_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object. Unlike BookingCart_Read, only a single result set is read, so nested
	/// parts are not filled in here.
	/// </summary>
	public static async Task<Mobile_RenderedCart_Read_Result> run(
		this NpgsqlCommand cmd, Mobile_RenderedCart_Read_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_RenderedCart_Read.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_RenderedCart_Read_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_RenderedCart_Read_Result result
			= await reader.GetFirst<Mobile_RenderedCart_Read_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns an array, like Create4BookingCart, so several rendered services can come back from
	/// one call.
	/// </summary>
	public static async Task<Mobile_RenderedService_Create4RenderedCart_Result[]> run(
		this NpgsqlCommand cmd, Mobile_RenderedService_Create4RenderedCart_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_RenderedService_Create4RenderedCart.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_RenderedService_Create4RenderedCart_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_RenderedService_Create4RenderedCart_Result[] result
			= await reader.GetArray<Mobile_RenderedService_Create4RenderedCart_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Service_Create.sql.
	/// </summary>
	public static async Task<Mobile_Service_Create_Result> run(
		this NpgsqlCommand cmd, Mobile_Service_Create_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Service_Create.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Service_Create_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Service_Create_Result result
			= await reader.GetFirst<Mobile_Service_Create_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Service_Delete.sql.
	/// </summary>
	public static async Task<Mobile_Service_Delete_Result> run(
		this NpgsqlCommand cmd, Mobile_Service_Delete_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Service_Delete.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Service_Delete_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Service_Delete_Result result
			= await reader.GetFirst<Mobile_Service_Delete_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns an array, and each element must match the columns of Mobile_Service_List.sql.
	/// </summary>
	public static async Task<Mobile_Service_List_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Service_List_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Service_List.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Service_List_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Service_List_Result[] result
			= await reader.GetArray<Mobile_Service_List_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// This has its own model and script, separate from Mobile_Service_List.
	/// </summary>
	public static async Task<Mobile_Service_List4Service_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Service_List4Service_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Service_List4Service.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Service_List4Service_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Service_List4Service_Result[] result
			= await reader.GetArray<Mobile_Service_List4Service_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Service_Read.sql.
	/// </summary>
	public static async Task<Mobile_Service_Read_Result> run(
		this NpgsqlCommand cmd, Mobile_Service_Read_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Service_Read.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Service_Read_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Service_Read_Result result
			= await reader.GetFirst<Mobile_Service_Read_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Service_Update.sql.
	/// </summary>
	public static async Task<Mobile_Service_Update_Result> run(
		this NpgsqlCommand cmd, Mobile_Service_Update_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Service_Update.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Service_Update_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Service_Update_Result result
			= await reader.GetFirst<Mobile_Service_Update_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns an array, so the script can report every slot it touched for the master, or none.
	/// </summary>
	public static async Task<Mobile_Slot_Clear4Master_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Slot_Clear4Master_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Slot_Clear4Master.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Slot_Clear4Master_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Slot_Clear4Master_Result[] result
			= await reader.GetArray<Mobile_Slot_Clear4Master_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns an array, so one copy call can yield several slots.
	/// </summary>
	public static async Task<Mobile_Slot_Copy_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Slot_Copy_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Slot_Copy.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Slot_Copy_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Slot_Copy_Result[] result
			= await reader.GetArray<Mobile_Slot_Copy_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Slot_Create.sql.
	/// </summary>
	public static async Task<Mobile_Slot_Create_Result> run(
		this NpgsqlCommand cmd, Mobile_Slot_Create_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Slot_Create.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Slot_Create_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Slot_Create_Result result
			= await reader.GetFirst<Mobile_Slot_Create_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Slot_Delete.sql.
	/// </summary>
	public static async Task<Mobile_Slot_Delete_Result> run(
		this NpgsqlCommand cmd, Mobile_Slot_Delete_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Slot_Delete.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Slot_Delete_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Slot_Delete_Result result
			= await reader.GetFirst<Mobile_Slot_Delete_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// The return type is non-nullable, unlike NextSlot inside BookingCart_Read, which is declared
	/// nullable. Callers of this overload get no compiler warning for null.
	/// </summary>
	public static async Task<Mobile_Slot_GetNextSlot_Result> run(
		this NpgsqlCommand cmd, Mobile_Slot_GetNextSlot_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Slot_GetNextSlot.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Slot_GetNextSlot_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Slot_GetNextSlot_Result result
			= await reader.GetFirst<Mobile_Slot_GetNextSlot_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// The return type is non-nullable, unlike PrevSlot inside BookingCart_Read.
	/// </summary>
	public static async Task<Mobile_Slot_GetPrevSlot_Result> run(
		this NpgsqlCommand cmd, Mobile_Slot_GetPrevSlot_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Slot_GetPrevSlot.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Slot_GetPrevSlot_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Slot_GetPrevSlot_Result result
			= await reader.GetFirst<Mobile_Slot_GetPrevSlot_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns an array, and each element must match the columns of Mobile_Slot_List.sql.
	/// </summary>
	public static async Task<Mobile_Slot_List_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Slot_List_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Slot_List.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Slot_List_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Slot_List_Result[] result
			= await reader.GetArray<Mobile_Slot_List_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// This has its own model and script, separate from Mobile_Slot_List.
	/// </summary>
	public static async Task<Mobile_Slot_List4Service_Result[]> run(
		this NpgsqlCommand cmd, Mobile_Slot_List4Service_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Slot_List4Service.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Slot_List4Service_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Slot_List4Service_Result[] result
			= await reader.GetArray<Mobile_Slot_List4Service_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Slot_Read.sql.
	/// </summary>
	public static async Task<Mobile_Slot_Read_Result> run(
		this NpgsqlCommand cmd, Mobile_Slot_Read_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Slot_Read.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Slot_Read_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Slot_Read_Result result
			= await reader.GetFirst<Mobile_Slot_Read_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// This has its own model, script and result type, separate from Mobile_Slot_Read, so the
	/// master variant can return different columns.
	/// </summary>
	public static async Task<Mobile_Slot_Read4Master_Result> run(
		this NpgsqlCommand cmd, Mobile_Slot_Read4Master_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Slot_Read4Master.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Slot_Read4Master_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Slot_Read4Master_Result result
			= await reader.GetFirst<Mobile_Slot_Read4Master_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_Slot_Update.sql.
	/// </summary>
	public static async Task<Mobile_Slot_Update_Result> run(
		this NpgsqlCommand cmd, Mobile_Slot_Update_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_Slot_Update.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_Slot_Update_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_Slot_Update_Result result
			= await reader.GetFirst<Mobile_Slot_Update_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_User_Create.sql.
	/// </summary>
	public static async Task<Mobile_User_Create_Result> run(
		this NpgsqlCommand cmd, Mobile_User_Create_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_User_Create.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_User_Create_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_User_Create_Result result
			= await reader.GetFirst<Mobile_User_Create_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// This has its own script and types, separate from Mobile_User_Create. The model type passed
	/// in decides which one runs.
	/// </summary>
	public static async Task<Mobile_User_Create4Master_Result> run(
		this NpgsqlCommand cmd, Mobile_User_Create4Master_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_User_Create4Master.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_User_Create4Master_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_User_Create4Master_Result result
			= await reader.GetFirst<Mobile_User_Create4Master_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// The answer comes back as a Mobile_User_Exists_Result object rather than a plain bool.
	/// </summary>
	public static async Task<Mobile_User_Exists_Result> run(
		this NpgsqlCommand cmd, Mobile_User_Exists_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_User_Exists.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_User_Exists_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_User_Exists_Result result
			= await reader.GetFirst<Mobile_User_Exists_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object with a non-nullable return type, so a missing device produces no compiler
	/// warning here.
	/// </summary>
	public static async Task<Mobile_User_GetByDeviceId_Result> run(
		this NpgsqlCommand cmd, Mobile_User_GetByDeviceId_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_User_GetByDeviceId.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_User_GetByDeviceId_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_User_GetByDeviceId_Result result
			= await reader.GetFirst<Mobile_User_GetByDeviceId_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_User_Read.sql.
	/// </summary>
	public static async Task<Mobile_User_Read_Result> run(
		this NpgsqlCommand cmd, Mobile_User_Read_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_User_Read.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_User_Read_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_User_Read_Result result
			= await reader.GetFirst<Mobile_User_Read_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

	/// <summary>
	/// Returns one object from Mobile_User_Update.sql.
	/// </summary>
	public static async Task<Mobile_User_Update_Result> run(
		this NpgsqlCommand cmd, Mobile_User_Update_Model model, CancellationToken cancel = default)
	{
		#region Run

		// Установить cmd (если нужно)
		cmd.SetCommandEndsWith(typeof(BaseRepo), "Mobile_User_Update.sql");

		// Установить входящие параметры
		cmd.SetClearParams<Mobile_User_Update_Model>(model);

		// Выполнить запрос
		await using var reader
			= await cmd.ExecuteReaderAsync(
				cancel);

		// Построить результат

		Mobile_User_Update_Result result
			= await reader.GetFirst<Mobile_User_Update_Result>(
				cancel);

		// Вернуть результат
		return result;

		#endregion Run
	}

}
