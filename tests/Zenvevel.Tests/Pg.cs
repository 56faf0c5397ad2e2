/*
 * Test access to a PostgreSQL server: the server comes from LORDAVEL_PG or a local default. Fresh
 * drops a named database, recreates it, opens a connection and runs setup SQL on it.
 */
using Npgsql;
using Zenvevel.Postgres;

/// <summary>The PostgreSQL of the setting LORDAVEL_PG, and a fresh database of a given name on it.</summary>
static class Pg
{
    public static string Server =>
        Environment.GetEnvironmentVariable("LORDAVEL_PG") ?? "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

    /// <summary>
    /// The same server string with the database set and pooling turned off.
    /// </summary>
    public static string Of(string db) => new NpgsqlConnectionStringBuilder(Server) { Database = db, Pooling = false }.ToString();

    public static async Task Drop(string db)
    {
        // The drop runs from the postgres database, since PostgreSQL cannot drop the database a
        // session is connected to.
        await using var conn = await new NpgsqlConnectionStringBuilder(Server) { Database = "postgres" }.CreateNpgsqlConnection();
        // With force, PostgreSQL ends other sessions still connected to the database.
        await conn.CreateCommand($"drop database if exists \"{db}\" with (force)").ExecuteNonQueryAsync();
    }

    /// <summary>
    /// The caller owns the returned connection; the default SQL does nothing when no setup is
    /// needed.
    /// </summary>
    public static async Task<NpgsqlConnection> Fresh(string db, string sql = "select 1")
    {
        await Drop(db);
        var conn = await Of(db).CreateDbIfNotExists().CreateNpgsqlConnection();
        await conn.CreateCommand(sql).ExecuteNonQueryAsync();
        return conn;
    }
}
