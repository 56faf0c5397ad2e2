using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using LordaVel;
using LordaVel.Models;
using Maui.Stub;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Npgsql;

/// <summary>The app's tests share the app and its static state (Application.Current, ServiceLocator, PhoneHost).</summary>
[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<Phone>;

/// <summary>
/// The server (BackLordaVel.dll, built beside the tests) on a free 127.0.0.1 port with a fresh database of its own, and
/// the app started on the stand-in phone against it; the app's log and what the phone was asked are kept.
/// </summary>
public sealed class Phone : TraceListener, IAsyncLifetime
{
    /// <summary>
    /// The queues are concurrent because the app logs and asks from the main thread and from other
    /// threads.
    /// </summary>
    public readonly ConcurrentQueue<string> Log = new();
    public readonly ConcurrentQueue<PhoneRequest> Asked = new();
    public readonly HttpClient Http = new();
    public MauiApp App = null!;
    public Page? FirstPage;
    private Process _server = null!;

    /// <summary>
    /// Every Write and WriteLine is its own entry. A Write is never joined to what follows it.
    /// </summary>
    public override void Write(string? message) => Log.Enqueue(message ?? "");
    public override void WriteLine(string? message) => Log.Enqueue(message ?? "");

    public async Task InitializeAsync()
    {
        var pg = Environment.GetEnvironmentVariable("LORDAVEL_PG") ?? "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
        var database = $"lordavel_test_app_{Environment.ProcessId}"; // one of its own per run: runs may overlap
        await using (var admin = new NpgsqlConnection(pg))
        {
            await admin.OpenAsync();
            // "with (force)" also ends sessions left over from an earlier run with the same
            // process id. The name can't be a parameter, and it holds only the prefix and the id.
            await new NpgsqlCommand($"drop database if exists {database} with (force)", admin).ExecuteNonQueryAsync();
        }
        Http.BaseAddress = new Uri($"http://127.0.0.1:{FreePort()}");
        _server = Process.Start(new ProcessStartInfo("dotnet")
        {
            ArgumentList =
            {
                Path.Combine(AppContext.BaseDirectory, "BackLordaVel.dll"), "--Urls", Http.BaseAddress.ToString().TrimEnd('/'),
                $"--ConnectionStrings:Beauty={pg};Database={database}", "--Logging:LogLevel:Default=Error"
            }
        })!;
        // Connection errors while the server is not yet listening are retried. If the server
        // exits, this stays false until the timeout.
        await Until(async () => !_server.HasExited && (await Http.PostAsync("/api/device/check", null)).IsSuccessStatusCode);

        // The listener is added before the app is created, so its start-up log is kept too.
        Trace.Listeners.Add(this);
        PhoneHost.Handler = request => { Asked.Enqueue(request); return Task.FromResult<string?>(null); };
        PhoneHost.AndroidId = $"test-{Guid.NewGuid():N}"[..16];
        // These are set before the app is created, so its first page already talks to this server
        // under this id.
        Config.CurrentBaseUrl = Http.BaseAddress.ToString().TrimEnd('/');
        App = MauiProgram.CreateMauiApp();
        PhoneHost.Start(App);
        FirstPage = PhoneHost.VisiblePage;
        // a new phone: Home sends it on to Registration
        await Until(() => Task.FromResult(PhoneHost.VisiblePage?.GetType().Name == "RegistrationPage"));
    }

    public Task DisposeAsync()
    {
        Trace.Listeners.Remove(this);
        // This kills the whole process tree started by dotnet and waits for it, so the port and
        // the database sessions are released.
        _server.Kill(true);
        _server.WaitForExit();
        return Task.CompletedTask;
    }

    public static int FreePort()
    {
        // Port 0 lets the OS pick a free port. It is released again so the server can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Waits (30 s at most) until the condition holds.</summary>
    public static async Task Until(Func<Task<bool>> condition)
    {
        // Up to 301 tries, 100 ms apart, about 30 s. An HttpRequestException counts as false until
        // the last try, where it is thrown. Any other exception is thrown at once.
        for (var i = 0; ; i++)
        {
            try
            {
                if (await condition()) return;
            }
            catch (HttpRequestException) when (i < 300) { }
            if (i >= 300) throw new TimeoutException();
            await Task.Delay(100);
        }
    }

    public static Task Until(Func<bool> condition) => Until(() => Task.FromResult(condition()));

    /// <summary>Posts to the server as another phone would.</summary>
    public async Task<ApiResponse<T>> Post<T>(string path, object? body, string device)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, path)
        {
            Content = JsonContent.Create(body ?? new { }, options: new JsonSerializerOptions()),
            Headers = { { "X-Device-Id", device } }
        };
        var response = await Http.SendAsync(request);
        return (await response.Content.ReadFromJsonAsync<ApiResponse<T>>(new JsonSerializerOptions()))!;
    }
}
