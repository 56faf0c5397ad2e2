namespace Zenvevel.Postgres;

/// <summary>
/// Chooses how a column value read through Npgsql is handed back.
/// </summary>
public enum ResultAction
{
	/// <summary>
	/// The result should be returned as is with the <see cref="Npgsql.NpgsqlDataReader.GetFieldValue{T}(int)"/> method;
	/// </summary>
	Return,
	/// <summary>
	/// The result should be wrapped in a property structure.
	/// </summary>
	Property
}
