/*
 * Exercises Zenvevel's extension helpers one by one with small inline inputs. Most are pure calls
 * on values. The exceptions are the file test, which works in its own temporary folder; the
 * console test, which swaps the global AnsiConsole and Console writers to capture text; and the
 * HTTP test, which serves one request from a local HttpListener. Order and Line show an XmlParser
 * subclass reacting to elements while its constructor reads them.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.CodeAnalysis;
using Spectre.Console;
using Zenvevel.Extensions;
using Zenvevel.Extensions.Generate;
using Zenvevel.Extensions.HTTP;
using Zenvevel.Extensions.Types;

/// <summary>Zenvevel's library jobs: conversions, JSON, files, resources, hashing, console, XML, FxcDict, Dll, HttpClientOld.</summary>
public class HelpersTests
{
    /// <summary>
    /// Positional record whose Name has an init accessor, which the copy test still treats as
    /// writable.
    /// </summary>
    public record Named(string Name);

    [Theory]
    [InlineData("-5", -5)]
    [InlineData(" 1 200 ", 1200)]
    [InlineData("abc", 7)]
    public void ToIntKeepsSignAndFallsBack(string text, int expected)
    {
        // Spaces are ignored, so " 1 200 " gives 1200; text that does not parse, such as "abc",
        // falls back to 7. Both methods give the same result.
        Assert.Equal(expected, text.ToInt(7));
        Assert.Equal(expected, text.ToNullableInt(7));
    }

    [Theory]
    [InlineData("-1.5", -1.5)]
    [InlineData("2,25", 2.25)]
    [InlineData("abc", 7.0)]
    public void ToDoubleKeepsSignAndReadsBothSeparators(string text, double expected)
    {
        // Accepts a comma as the decimal separator, so "2,25" gives 2.25.
        Assert.Equal(expected, text.ToDouble(7));
        Assert.Equal(expected, text.ToNullableDouble(7));
    }

    /// <summary>
    /// Case and surrounding spaces are ignored; only text that is neither true nor false takes the
    /// default.
    /// </summary>
    [Theory]
    [InlineData("false", true, false)]
    [InlineData(" TRUE ", false, true)]
    [InlineData("maybe", true, true)]
    public void ToBooleanTakesTheDefaultOnlyForOtherText(string text, bool @default, bool expected) =>
        Assert.Equal(expected, text.ToBoolean(@default));

    [Theory]
    [InlineData(true, true, null)]
    [InlineData(false, null, false)]
    public void NullIfFalseAndNullIfTrue(bool value, bool? ifFalse, bool? ifTrue)
    {
        // NullIfFalse maps true to true and false to null. NullIfTrue below does the opposite, and
        // both behave the same on bool and bool?.
        Assert.Equal(ifFalse, value.NullIfFalse());
        Assert.Equal(ifFalse, ((bool?)value).NullIfFalse());
        Assert.Equal(ifTrue, value.NullIfTrue());
        Assert.Equal(ifTrue, ((bool?)value).NullIfTrue());
    }

    [Fact]
    public void OutTakesTheItemAtAnIndex()
    {
        Named[] items = [new("a"), new("b")];
        // Out returns the array so calls can chain. An index past the end gives null instead of
        // throwing.
        items.Out(0, out var first).Out(0, v => v.Name, out var name).Out(2, out var none);
        Assert.Equal("a", first.Name);
        Assert.Equal("a", name);
        Assert.Null(none);
    }

    [Fact]
    public void CopiesOnlyWritablePropertiesOfTheSameType()
    {
        Assert.Equal("b", new Named("a").CopyPropertyValuesFrom(new { Name = "b" }).Name);
        // An int value does not match the string property's type, so Name keeps "a".
        Assert.Equal("a", new Named("a").CopyPropertyValuesFrom(new { Name = 5 }).Name);
        // An anonymous type's property has no setter, so the copy leaves "x".
        Assert.Equal("x", new { Name = "x" }.CopyPropertyValuesFrom(new Named("b")).Name);
    }

    [Fact]
    public void ThrowPutsThePropertiesOfEachPayloadInData()
    {
        // The thrown Exception carries the message, and each payload's properties become Data
        // entries under their names.
        var e = Assert.Throws<Exception>(() => "x".Throw("bad", new { Id = 1 }, new { Name = "a" }));
        Assert.Equal(("bad", 1, "a"), (e.Message, (int)e.Data["Id"]!, (string)e.Data["Name"]!));
    }

    [Fact]
    public void ConvertsAndEditsStrings()
    {
        Assert.Equal("Name", "name".ToUpperFirstChar());
        // Keeps only the listed characters: "+7 (900) 123-45-67" becomes "79001234567".
        Assert.Equal("79001234567", "+7 (900) 123-45-67".ClearWithOut("0123456789"));
        Assert.Equal("path", "/path/".RemoveStart("/").RemoveEnd("/"));
        Assert.Equal("a, b", new[] { "a", "b" }.Join(", "));
        Assert.Null("".NullIfEmpty());
        Assert.Equal("-", " ".RetIfNullOrWhiteSpace("-"));
        Assert.Equal(4, "abcd".Func(v => v.Length));
        Assert.Equal("тест", "тест".ToBase64().FromBase64S());
        // index 2 skips the first two bytes of "test", leaving "st".
        Assert.Equal("st", "test"u8.ToArray().AsString(index: 2));
        Assert.Equal(new DateTime(2024, 5, 1), "01.05.2024".ToDateTime("dd.MM.yyyy"));
        Assert.Equal(TimeSpan.FromMinutes(90), "01:30".ToTimeSpan());
    }

    [Fact]
    public async Task WritesAndReadsJson()
    {
        // Property names are written as declared, and Cyrillic text is written unescaped. Reading
        // matches "name" to Name regardless of case.
        Assert.Equal("{\"Name\":\"Анна\"}", new Named("Анна").ToJson());
        Assert.Equal("Анна", "{\"name\":\"Анна\"}".FromJson<Named>()!.Name);
        Assert.Equal(2, "[1,2]".FromJson()!.Value.GetArrayLength());
        Assert.Contains("\n", new Named("a").ToJson(true));
        // The returned stream is left after the written JSON, so it is rewound before reading.
        var stream = await new MemoryStream().WriteJsonAsync(new Named("b"));
        stream.Position = 0;
        Assert.Equal("b", stream.FromJson<Named>()!.Name);
        // Whitespace survives the round trip through WriteStringAsync and AsString.
        Assert.Equal(" \n", (await new MemoryStream().WriteStringAsync(" \n")).AsString());
    }

    [Fact]
    public void WritesReadsAndDeletesFiles()
    {
        // A unique folder name so parallel or repeated runs do not collide.
        var name = "zen-" + Guid.NewGuid().ToString("N");
        var dir = Path.GetTempPath().PathCombine(name).DirectoryCreate();
        var file = dir.PathCombine("f.txt");
        "x\ny".ToFileWrite(file);
        Assert.Equal("x\ny", file.FileReadAllText());
        Assert.Equal(["x", "y"], file.FileReadAllLines()!);
        Assert.Equal("x\ny"u8.ToArray(), file.FileReadAllBytes());
        Assert.Equal("x\ny", file.FileReadStream().AsString());
        var zip = new MemoryStream();
        // leaveOpen is true, so disposing the gzip stream flushes into zip without closing it.
        using (var gz = new GZipStream(zip, CompressionLevel.Fastest, true)) file.FileReadToStream(gz);
        Assert.Equal("x\ny", new GZipStream(new MemoryStream(zip.ToArray()), CompressionMode.Decompress).AsString());
        Assert.Equal("f.txt", file.FileName());
        Assert.Equal("f", file.FileNameOnly());
        Assert.Equal([file], dir.GetFiles());
        Assert.Equal(name, dir.PathSplit().Last());
        // A missing file reads as null instead of throwing.
        Assert.Null(dir.PathCombine("none").FileReadAllText());
        // DirectoryDelete returns the path, so the check can confirm the folder is gone.
        Assert.False(Directory.Exists(dir.DirectoryDelete()));
    }

    [Fact]
    public void ReadsEmbeddedResources()
    {
        // Echo.sql is an embedded resource of this test assembly, found by the end of its name.
        var sql = typeof(HelpersTests).GetResourceAsStringEndsWith("Echo.sql");
        Assert.StartsWith("select :Id::int", sql);
        Assert.Equal(sql, typeof(HelpersTests).Assembly.GetResource(v => v.EndsWith("Echo.sql")).AsBytes(8).AsString());
        // A predicate that matches no resource throws.
        Assert.Throws<Exception>(() => typeof(HelpersTests).Assembly.GetResource(v => v.EndsWith("None.sql")));
    }

    [Fact]
    public void HashesAndVerifies()
    {
        // The expected value is the MD5 hex digest written as a Guid.
        Assert.Equal(new Guid("900150983cd24fb0d6963f7d28e17f72"), "abc".Md5());
        var hash = "secret".HashRfc2898();
        Assert.True(hash.VerifyHashRfc2898("secret"));
        Assert.False(hash.VerifyHashRfc2898("other"));
        // The hash layout is one leading byte, a 16-byte salt, then a 32-byte PBKDF2 key using
        // SHA-256 and 600000 iterations.
        Assert.Equal(Rfc2898DeriveBytes.Pbkdf2("secret", hash[1..17], 600000, HashAlgorithmName.SHA256, 32), hash[17..]);
        // A stored hash whose first byte is 0 is verified with SHA-1 and 1000 iterations.
        byte[] stored = [0, .. new byte[16], .. Rfc2898DeriveBytes.Pbkdf2("secret", new byte[16], 1000, HashAlgorithmName.SHA1, 32)];
        Assert.True(stored.VerifyHashRfc2898("secret"));
        // Verification also accepts the Base64 text of the hash.
        Assert.True(hash.ToBase64().VerifyHashRfc2898("secret"));
        var guid = "secret".HashRfc2898Guid();
        Assert.True(guid.VerifyHashRfc2898Guid("secret"));
        Assert.False(((Guid?)guid).VerifyHashRfc2898Guid("other"));
    }

    [Fact]
    public async Task RendersConsoleOutput()
    {
        var writer = new StringWriter();
        // Sends Spectre output, without colour or ANSI codes, to the same writer as plain Console
        // output.
        AnsiConsole.Console = AnsiConsole.Create(new AnsiConsoleSettings
        {
            Out = new AnsiConsoleOutput(writer), Ansi = AnsiSupport.No,
            ColorSystem = ColorSystemSupport.NoColors, Interactive = InteractionSupport.No
        });
        "marked".ConsoleWriteLine("bold");
        "list[x]".ConsoleWriteLine("bold");
        // Plain Console writes, such as the awaited task's result, go to the same writer as well.
        Console.SetOut(writer);
        await Task.FromResult("awaited").ConsoleWriteLine();
        "rule".ConsoleRule();
        "panel".ConsolePanel("red", 1);
        "Z".ConsoleFiglet();
        new Named("json").ConsoleJson();
        new Exception("boom").ConsoleWriteLine();
        "status".ConsoleStatus(_ => "inside".ConsoleWrite("green"));
        var text = writer.ToString();
        // "│ panel" shows the text was drawn inside a panel border.
        foreach (var part in new[] { "marked", "list[x]", "awaited", "rule", "│ panel", "\"json\"", "boom", "inside" }) Assert.Contains(part, text);
    }

    class Order(XmlReader reader) : XmlParser(reader)
    {
        public List<string> Names { get; } = [];
        public string[] Lines { get; private set; } = [];

        protected override void OnElement(XmlReader reader)
        {
            // GetContent gives null for the empty <name/>, as the expected list shows.
            if (reader.Name == "name") Names.Add(GetContent());
            // ReadTagArray reads each <line> inside <lines> with a Line parser. The <name> after
            // the lines proves parsing then continues.
            if (reader.Name == "lines") Lines = ReadTagArray<Line>("line").Select(v => v.Content).ToArray();
        }
    }

    /// <summary>
    /// With no override, Line only collects its element's text as Content.
    /// </summary>
    class Line(XmlReader reader) : XmlParser(reader);

    [Fact]
    public void ParsesXml()
    {
        var reader = XmlReader.Create(new StringReader(
            "<order><name>a</name><name/><lines><line>x</line><line>y</line></lines><name>b</name></order>"));
        // Positions the reader on <order> before the constructor parses it.
        reader.MoveToContent();
        var order = new Order(reader);
        Assert.Equal(["a", null, "b"], order.Names);
        Assert.Equal(["x", "y"], order.Lines);
    }

    [Fact]
    public void FxcDictsGiveNullForMissingKeys()
    {
        var guid = Guid.NewGuid();
        // Values are stored as strings, and the typed getters parse them. The indexer gives null
        // for a missing key.
        var ss = new FxcDictSs { ["n"] = "-3", ["d"] = "2.5", ["b"] = "true", ["g"] = guid.ToString() };
        Assert.Null(ss["x"]);
        Assert.Equal(-3, ss.GetInt("n"));
        Assert.Null(ss.GetNullableInt("x"));
        Assert.Equal(2.5, ss.GetDouble("d"));
        Assert.True(ss.GetBool("b"));
        Assert.Equal(guid, ss.GetGuid("g"));
        Assert.Null(ss.GetNullableGuid("x"));
        var so = new FxcDictSo { ["i"] = 5, ["s"] = "t" };
        Assert.Equal(5, so.Get<int>("i"));
        Assert.Equal("t", so.GetString("s"));
        // A missing key reads as false.
        Assert.False(so.GetBool("x"));
        Assert.Null(new FxcDictSd()["x"]);
    }

    [Fact]
    public void CompilesLoadsAndRunsCode()
    {
        // Dynamic or in-memory assemblies have no file to reference, so they are skipped.
        var refs = AppDomain.CurrentDomain.GetAssemblies().Where(v => !v.IsDynamic && v.Location != "")
            .Select(v => MetadataReference.CreateFromFile(v.Location)).ToArray<MetadataReference>();
        // Compile returns the assembly's bytes, or null when the source does not compile.
        var dll = "public static class Calc { public static int Add(int a, int b) => a + b; }".Compile(refs);
        var calc = new CustomAssemblyLoadContext().LoadFromStream(new MemoryStream(dll)).GetType("Calc")!;
        Assert.Equal(5, calc.GetMethod("Add")!.Invoke(null, [2, 3]));
        Assert.Null("public class Broken {".Compile(refs));
    }

    [Fact]
    public async Task HttpClientOldGetsFromLocalListener()
    {
        // Port 0 lets the system pick a free port. Stopping the listener releases it for
        // HttpListener.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // Serves exactly one request and echoes its path.
        var serve = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            await context.Response.OutputStream.WriteStringAsync("pong " + context.Request.Url!.AbsolutePath);
            context.Response.Close();
        });
        using var client = new HttpClientOld();
        Assert.Equal("pong /ping", await client.GetStringAsync(url + "ping"));
        // Awaiting the server task surfaces any failure inside it.
        await serve;
    }
}
