/*
 * Starts the server as a child dotnet process on a free loopback port, with a test database it has
 * just dropped and an outbox file of its own, and gives tests a Post helper that sends JSON as a
 * device and reads the reply envelope. InitializeAsync must finish before Post is used: it sets
 * the HttpClient's BaseAddress and returns only once the server answers. DisposeAsync kills the
 * process tree and deletes the outbox file.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using Zenvevel.Postgres;

/// <summary>The real server (BackLordaVel.dll, built beside the tests) on a free 127.0.0.1 port, against a fresh
/// database of its own (lordavel_test_backlordavel) and an outbox file of its own.</summary>
public sealed class Server : IAsyncLifetime
{
    /// <summary>
    /// A new Guid in the name gives each instance its own path under the temp folder; the server
    /// receives it through --Sms:Outbox.
    /// </summary>
    public readonly string Outbox = Path.Combine(Path.GetTempPath(), $"lordavel-sms-{Guid.NewGuid():N}.txt");
    private readonly HttpClient http = new();
    private Process process = null!;

    public async Task InitializeAsync()
    {
        // LORDAVEL_PG overrides the admin connection string; without it a local PostgreSQL on the
        // default port is used. The same string, with Database= appended, is passed to the server.
        var pg = Environment.GetEnvironmentVariable("LORDAVEL_PG") ?? "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
        const string name = "lordavel_test_backlordavel";
        // WITH (FORCE) ends any sessions still open on the database from an earlier run, so the
        // drop succeeds and the server starts with no leftover data.
        await using (var admin = await pg.CreateNpgsqlConnection())
            await admin.CreateCommand($"drop database if exists {name} with (force)").ExecuteNonQueryAsync();
        // Port 0 lets the OS pick a free port. The listener is stopped right after the port is
        // read, so the server can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        http.BaseAddress = new Uri($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");
        listener.Stop();
        // Arguments use command-line configuration syntax: --Urls sets the listen address without
        // its trailing slash, and Section:Key=value entries override the connection string, the
        // outbox path and the default log level.
        process = Process.Start(new ProcessStartInfo("dotnet")
        {
            ArgumentList =
            {
                Path.Combine(AppContext.BaseDirectory, "BackLordaVel.dll"), "--Urls", http.BaseAddress.ToString().TrimEnd('/'),
                $"--ConnectionStrings:Beauty={pg};Database={name}", $"--Sms:Outbox={Outbox}", "--Logging:LogLevel:Default=Error"
            }
        })!;
        // Any HTTP response ends the wait, whatever its status, since PostAsync does not throw on
        // error codes. Exceptions at i = 0..119 are retried 250 ms apart, about 30 s in all; the
        // 121st failure, or one after the process has exited, propagates and fails the fixture.
        for (var i = 0; ; i++)
        {
            try
            {
                await http.PostAsync("/api/device/check", null);
                return;
            }
            catch (HttpRequestException) when (i < 120 && !process.HasExited)
            {
                await Task.Delay(250);
            }
        }
    }

    public Task DisposeAsync()
    {
        // Kill(true) ends the whole process tree, and the wait makes sure it is gone before the
        // outbox file is deleted.
        process.Kill(true);
        process.WaitForExit();
        File.Delete(Outbox);
        return Task.CompletedTask;
    }

    /// <summary>Posts as the app does (JSON body, the device in X-Device-Id) and reads its ApiResponse.</summary>
    public async Task<Reply<T>> Post<T>(string path, object? body, string device)
    {
        // A null body is sent as an empty JSON object. A fresh JsonSerializerOptions writes
        // property names as declared, not in camelCase. The device goes in the header, not the
        // body.
        var request = new HttpRequestMessage(HttpMethod.Post, path)
        {
            Content = JsonContent.Create(body ?? new { }, options: new JsonSerializerOptions()),
            Headers = { { "X-Device-Id", device } }
        };
        var response = await http.SendAsync(request);
        // The body is read whatever the status code. ReadFromJsonAsync without options uses web
        // defaults, so property names match case-insensitively.
        return (await response.Content.ReadFromJsonAsync<Reply<T>>())!;
    }
}

/// <summary>
/// Data is the operation's result, null when there is none; Results carries codes and optional
/// texts.
/// </summary>
public record Reply<T>(T? Data, Result[] Results);
public record Result(int Code, string? Text);
