/*
 * Runs the SQL-to-repository generator end to end. Marked SQL files go into a temporary
 * sql/Shop/Main/Item tree, and RepoGenerator turns them into a Shop project. That project is built
 * with dotnet build against this checkout's Zenvevel.Npgsql, and its Shop.dll is loaded into a
 * separate load context. Each generated run method is found by its model type and invoked on a
 * PostgreSQL connection, so each marker shape is checked by the value it returns: object, array,
 * scalar, scalar array, void, implicit object and virtual root.
 */
using System.Diagnostics;
using Zenvevel.Extensions;
using Zenvevel.Extensions.Generate;
using Zenvevel.Postgres;

/// <summary>SQL tree -> RepoGenerator -> the generated project, built with dotnet build -> its run against PostgreSQL.</summary>
public class GeneratorTests
{
    /// <summary>
    /// Each key becomes a file name. Together with the folder path it gives the model type
    /// Main_Item_{key}_Model that Run looks up.
    /// </summary>
    static readonly Dictionary<string, string> Sql = new()
    {
        // object; an array property (uuid[])
        ["Add"] = "insert into item (id, title, ids) values (gen_random_uuid(), :Title::text, :Ids::uuid[])\n" +
                  "returning id /*property Guid Id*/ , title /*property string Title*/ , ids /*property Guid[] Ids*/ /*return object @result*/ ;\n",
        // array
        ["List"] = "select id /*property Guid Id*/ , title /*property string Title*/ from item order by title /*return object[] @result*/ ;\n",
        // scalar
        ["Count"] = "select count(*)::int /*return int @result*/ from item;\n",
        // scalar array of a value type
        ["Lengths"] = "select array_agg(length(title) order by title) /*return int[]*/ from item;\n",
        // void
        ["Clear"] = "delete from item where title = :Title::text;\n",
        // no return marker: an object of its properties
        ["Name"] = "select :Title::text as title /*property string Title*/ ;\n",
        // virtual root; its first child takes the leading property
        ["Card"] = "select :Title::text as title /*property string Title*/ /*return object @result.Head*/ ;\n" +
                   "select count(*)::int as total /*property int Total*/ from item /*return object @result.Sum*/ ;\n",
    };

    /// <summary>
    /// Climbs from the test binaries to the folder that holds LordaVel.slnx. Reaching the
    /// filesystem root without finding it ends in an exception from the null parent.
    /// </summary>
    static string Root()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(dir.PathCombine("LordaVel.slnx"))) dir = Directory.GetParent(dir)!.FullName;
        return dir;
    }

    [Fact]
    public async Task GeneratesRepoThatBuildsAndRuns()
    {
        // A new temporary folder per run, so output from earlier runs cannot mix in.
        var dir = Directory.CreateTempSubdirectory("zen-gen").FullName;
        // Under sql, the first folder (Shop) becomes the project, and Main/Item becomes the folder
        // path inside it.
        var table = dir.PathCombine("sql", "Shop", "Main", "Item").DirectoryCreate();
        foreach (var (name, text) in Sql) text.ToFileWrite(table.PathCombine(name + ".sql"));

        await new RepoGenerator(dir.PathCombine("sql"), dir.PathCombine("out")).Build();

        var shop = dir.PathCombine("out", "Shop");
        // The generated project embeds every SQL file as a resource.
        Assert.Contains(@"<EmbeddedResource Include=""Sql\**\*.sql"" />", shop.PathCombine("Shop.csproj").FileReadAllText());
        // SQL files are copied unchanged, markers included.
        Assert.Equal(Sql["Card"], shop.PathCombine("Sql", "Main", "Item", "Card.sql").FileReadAllText());
        // Exactly one file per source, with no extras.
        Assert.Equal(Sql.Count, shop.PathCombine("Sql", "Main", "Item").GetFiles().Length);
        Assert.True(File.Exists(shop.PathCombine("Repo", "Main", "Item.cs")));

        // the template's reference to Zenvevel.Npgsql pointed at this checkout, built already in this test's configuration
        var build = Process.Start(new ProcessStartInfo("dotnet", ["build", shop.PathCombine("Shop.csproj"), "--no-dependencies",
            "-c", new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name,
            "-p:ZenvevelNpgsqlProject=" + Root().PathCombine("src", "Zenvevel.Npgsql", "Zenvevel.Npgsql.csproj")])
        { RedirectStandardOutput = true })!;
        // The -c value is the name of the folder above the test binaries, for example Debug for
        // bin/Debug/net9.0, because --no-dependencies needs Zenvevel.Npgsql already built in that
        // configuration. The output is read before waiting for exit, so a full pipe cannot stall
        // the build.
        var log = await build.StandardOutput.ReadToEndAsync();
        await build.WaitForExitAsync();
        // The build log becomes the failure message.
        Assert.True(build.ExitCode == 0, log);

        // Single requires exactly one Shop.dll under bin. Loading from an in-memory copy leaves
        // the file on disk free for the deletion at the end.
        var repo = new CustomAssemblyLoadContext()
            .LoadFromStream(new MemoryStream(File.ReadAllBytes(Directory.GetFiles(shop.PathCombine("bin"), "Shop.dll", SearchOption.AllDirectories).Single())))
            .GetType("Shop.BaseRepo")!;
        await using var conn = await Pg.Fresh("lordavel_test_zenvevel_gen", "create table item (id uuid primary key, title text, ids uuid[])");
        // Picks the run overload whose second parameter is the key's model type, copies matching
        // properties from values into a new model, and awaits the task's result.
        async Task<object?> Run(string method, object? values = null)
        {
            var run = repo.GetMethods().Single(v => v.Name == "run" && v.GetParameters()[1].ParameterType.Name == $"Main_Item_{method}_Model");
            var model = Activator.CreateInstance(run.GetParameters()[1].ParameterType)!.CopyPropertyValuesFrom(values ?? new { });
            return await run.InvokeTaskResultAsync([conn.CreateCommand(), model, CancellationToken.None]);
        }

        Guid[] ids = [Guid.NewGuid(), Guid.NewGuid()];
        // The input is Guid?[], but the uuid[] property comes back as Guid[].
        var added = await Run("Add", new { Title = "Beta", Ids = new Guid?[] { ids[0], ids[1] } });
        Assert.Equal(ids, added.GetPropertyValue("Ids"));
        await Run("Add", new { Title = "Alpha", Ids = Array.Empty<Guid?>() });
        var list = (Array)(await Run("List"))!;
        // Ordered by title, as the List SQL says.
        Assert.Equal(["Alpha", "Beta"], list.Cast<object>().Select(v => v.GetPropertyValue("Title")));
        Assert.Equal(2, await Run("Count"));
        // array_agg is ordered by title: Alpha has length 5, Beta has length 4.
        Assert.Equal(new[] { 5, 4 }, await Run("Lengths"));
        // Without a return marker, the result is an object of the declared properties.
        Assert.Equal("Head", (await Run("Name", new { Title = "Head" })).GetPropertyValue("Title"));
        var card = await Run("Card", new { Title = "Head" });
        // Each @result.Head and @result.Sum marker fills one property of the same root object.
        Assert.Equal("Head", card.GetPropertyValue("Head").GetPropertyValue("Title"));
        Assert.Equal(2, card.GetPropertyValue("Sum").GetPropertyValue("Total"));
        // A statement without a return yields null.
        Assert.Null(await Run("Clear", new { Title = "Beta" }));
        Assert.Equal(1, await Run("Count"));
        // Runs only when every assertion passed, so a failing run leaves its folder behind.
        dir.DirectoryDelete();
    }
}
