using Npgsql;
using Zenvevel.Postgres;

namespace Beauty;

/// <summary>The one call that prepares a database for BaseRepo: the server at start and the tests.</summary>
public static class Schema
{
	/// <summary>Creates the database of the connection string when missing, then applies Sql/Schema.sql when the
	/// schema "beauty" is missing.</summary>
	public static async Task<string> Apply(string connectionString, CancellationToken cancel = default)
	{
		// Runs before the connection opens, since that connection targets the database this line
		// may have just created.
		await connectionString.CreateDbIfNotExists(cancel);
		await using var connection = await connectionString.CreateNpgsqlConnection(cancel);
		await using var cmd = connection.CreateCommand("select to_regnamespace('beauty') is null");
		// to_regnamespace yields null when no schema of that name exists, so true means the script
		// has not been applied yet.
		if (await cmd.ExecuteScalar<bool>(cancel))
			await cmd.SetCommandEndsWith(typeof(Schema), "Sql.Schema.sql").ExecuteNonQueryAsync(cancel);
		return connectionString;
	}
}
