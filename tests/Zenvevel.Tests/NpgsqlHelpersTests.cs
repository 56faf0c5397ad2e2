/*
 * Tests run the database helpers against a live PostgreSQL server. Most tests start from a
 * database that Pg.Fresh drops and recreates, optionally with setup SQL. Each test then runs SQL
 * and checks the values that come back. One test parses connection URLs and needs no server.
 */
using Npgsql;
using Zenvevel.Extensions;
using Zenvevel.Postgres;

/// <summary>Npgsql.Helpers.cs against PostgreSQL: embedded SQL, params, readers, transactions, connection strings, tables.</summary>
public class NpgsqlHelpersTests
{
    /// <summary>
    /// Shared by most tests, which all reuse this name; each call to Pg.Fresh drops and recreates
    /// it.
    /// </summary>
    const string Db = "lordavel_test_zenvevel_npgsql";

    /// <summary>
    /// Nullable properties, so columns that are absent or null read back as null.
    /// </summary>
    public class Row
    {
        public int? Id { get; set; }
        public string? Name { get; set; }
        public string[]? Tags { get; set; }
    }

    public class Item
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public double? Price { get; set; }
        public TimeSpan? Duration { get; set; }
    }

    [Fact]
    public async Task RunsEmbeddedSqlWithModelParams()
    {
        await using var conn = await Pg.Fresh(Db);
        // Rows are read back from two result sets of this single embedded script.
        await using var cmd = conn.CreateCommand().SetCommandEndsWith<NpgsqlHelpersTests>("Probe_Echo.sql")
            .SetClearParams(new Row { Id = 9, Name = "old" })
            .SetClearParams(new Row { Id = 3, Name = "Анна", Tags = ["a", "b"] });
        // Row has three properties, so a count of 3 after the second call shows its parameters
        // replaced the first call's instead of being added to them.
        Assert.Equal(3, cmd.Parameters.Count);
        await using var reader = await cmd.ExecuteReaderAsync();
        // GetFirst maps the first row of the first result onto Row.
        var row = await reader.GetFirst<Row>();
        Assert.Equal(3, row!.Id);
        Assert.Equal("Анна", row.Name);
        Assert.Equal(["a", "b"], row.Tags!);
        // The same reader then yields a second result of 1, 2, 3, so it can still move on to the
        // next result after GetFirst.
        Assert.Equal(new[] { 1, 2, 3 }, await reader.GetArray<int>());
    }

    [Fact]
    public void TakesTheResourceOfTheWholeLastName() =>
        Assert.Equal("select 'Pub';", new NpgsqlCommand().SetCommandEndsWith<NpgsqlHelpersTests>("Pub.Run.sql").CommandText.Trim());

    [Fact]
    public async Task ReadsScalarsAndEmptyResults()
    {
        await using var conn = await Pg.Fresh(Db);
        Assert.Equal(42L, await conn.CreateCommand("select 42::bigint").ExecuteScalar<long>());
        // GetFirst is awaited straight on the pending reader, and an empty result gives null
        // rather than an error.
        Assert.Null(await conn.CreateCommand("select 1 as id where false").ExecuteReaderAsync().GetFirst<Row>());
        await using var reader = await conn.CreateCommand("select 1 as id where false").ExecuteReaderAsync();
        // An empty result gives an empty dictionary.
        Assert.Empty(await reader.GetDict());
    }

    public class Dated
    {
        public DateTime? Day { get; set; }
        public TimeSpan? At { get; set; }
    }

    [Fact]
    public async Task ReadsDateAndTimeColumnsAsTheGeneratorMapsThem()
    {
        await using var conn = await Pg.Fresh(Db, "create table d (day date, at time); insert into d values ('2024-05-01', '10:30')");
        var row = await conn.CreateCommand("select * from d").ExecuteReaderAsync().GetFirst<Dated>();
        // A date column reads as DateTime and a time column as TimeSpan; 10:30 is 10.5 hours.
        Assert.Equal((new DateTime(2024, 5, 1), TimeSpan.FromHours(10.5)), (row!.Day!.Value, row.At!.Value));
    }

    [Fact]
    public async Task ReadsTheCursorsOfAFunction()
    {
        // The function opens a cursor named c over the series 1 to 2 and returns its name.
        await using var conn = await Pg.Fresh(Db, "create function two() returns refcursor language plpgsql as $$ declare c refcursor := 'c'; " +
                                                  "begin open c for select generate_series(1, 2); return c; end $$");
        // A transaction is needed because PostgreSQL closes cursors when their transaction ends.
        await using var cmd = await conn.CreateCommand("select two()").WithTransaction();
        // ExecuteFuncReader gives the rows of the returned cursor, not the cursor name itself.
        Assert.Equal(new[] { 1, 2 }, await cmd.ExecuteFuncReader().GetArray<int>());
    }

    [Fact]
    public async Task CommitsAndRollsBack()
    {
        await using var conn = await Pg.Fresh(Db, "create table t (n int)");
        // Only the rolled-back insert of 1 is lost; the result 2, 3 shows that Close also keeps
        // its insert.
        await conn.CreateCommand("insert into t values (1)").WithTransaction().Execute().Rollback();
        await conn.CreateCommand("insert into t values (2)").WithTransaction().Execute().Commit();
        await conn.CreateCommand("insert into t values (3)").WithTransaction().Execute().Close();
        Assert.Equal(new[] { 2, 3 }, await conn.CreateCommand("select n from t order by n").ExecuteReaderAsync().GetArray<int>());
    }

    /// <summary>
    /// Cases cover a missing password, a missing port (default 5432) and the postgresql scheme.
    /// </summary>
    [Theory]
    [InlineData("postgres://u:p@h:5433/db", "u", "p", "h", 5433, "db")]
    [InlineData("postgres://user@host:6000/shop", "user", null, "host", 6000, "shop")]
    [InlineData("postgres://u:p@h/db_2", "u", "p", "h", 5432, "db_2")]
    [InlineData("postgresql://u:p@h:5433/db", "u", "p", "h", 5433, "db")]
    public void ParsesPostgresUrls(string url, string user, string? password, string host, int port, string db)
    {
        var cs = new NpgsqlConnectionStringBuilder(url.NpgsqlConnectionString());
        // NullIfEmpty lets a missing password, read back as empty, match the expected null.
        Assert.Equal((user, password, host, port, db), (cs.Username!, cs.Password.NullIfEmpty(), cs.Host!, cs.Port, cs.Database!));
    }

    [Fact]
    public async Task CreatesDatabaseFromUrl()
    {
        // A separate name, so dropping it cannot disturb the database the other tests share.
        const string name = "lordavel_test_zenvevel_npgsql2";
        var cs = new NpgsqlConnectionStringBuilder(Pg.Server);
        var url = $"postgres://{cs.Username}:{cs.Password}@{cs.Host}:{cs.Port}/{name}";
        // Dropping first makes the first call below actually create the database.
        await Pg.Drop(name);
        Assert.Equal(url, await url.CreateDbIfNotExists());
        // A second call on an existing database still succeeds and returns the URL unchanged.
        Assert.Equal(url, await url.CreateDbIfNotExists());
        await using var conn = await url.CreateNpgsqlConnection();
        Assert.Equal(name, conn.Database);
    }

    [Fact]
    public async Task CreatesFillsTruncatesAndDropsTables()
    {
        await using var conn = await Pg.Fresh(Db);
        await conn.CreateTable<Item>("items");
        // Row 2 leaves Name, Price and Duration unset, and these read back as nulls.
        await conn.BulkInsert("items", [new Item { Id = 1, Name = "a", Price = 1.5, Duration = TimeSpan.FromHours(-5) }, new Item { Id = 2 }]);
        // Durations of minus 5 hours and 25 hours lie outside one day and still round-trip.
        await conn.InsertInto("items", [new Item { Id = 3, Name = "c", Duration = TimeSpan.FromHours(25) }]);
        var rows = await conn.CreateCommand("select * from items order by 1").ExecuteReaderAsync().GetArray<Item>();
        Assert.Equal<(int, string?, double?, TimeSpan?)>([(1, "a", 1.5, TimeSpan.FromHours(-5)), (2, null, null, null), (3, "c", null, TimeSpan.FromHours(25))],
            rows.Select(v => (v!.Id, v.Name, v.Price, v.Duration)));
        await conn.TruncateTable("items");
        Assert.Equal(0L, await conn.CreateCommand("select count(*) from items").ExecuteScalar<long>());
        await conn.DropTable("items");
        // to_regclass returns null once the table no longer exists.
        Assert.Null(await conn.CreateCommand("select to_regclass('items')::text").ExecuteScalar<string>());
    }
}
