using System.Net.Http.Json;
using System.Text.Json;
using LordaVel.Helpers;

namespace LordaVel.Services;

/// <summary>
/// POSTs JSON to Config.CurrentBaseUrl + endpoint with this device's id in the header X-Device-Id and reads the reply
/// as T (ApiResponse&lt;T&gt; or the raw type). A reply other than 2xx throws HttpRequestException with its status code;
/// a failed connection goes to ConnectionErrorHandler when useConnectionHandler is set.
/// </summary>
public class ApiClientService
{
    /// <summary>
    /// One options instance serves both request and reply, so dates go through
    /// CustomDateTimeConverter in both directions.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new() { Converters = { new CustomDateTimeConverter() } };

    private readonly HttpClient _httpClient;
    private readonly DeviceService _deviceService;
    private readonly LoggerService _logger;
    private readonly ConnectionErrorHandler _connectionErrorHandler;

    public ApiClientService(HttpClient httpClient, DeviceService deviceService, LoggerService logger,
        ConnectionErrorHandler connectionErrorHandler)
    {
        _httpClient = httpClient;
        _deviceService = deviceService;
        _logger = logger;
        _connectionErrorHandler = connectionErrorHandler;
    }

    public async Task<T> PostAsync<T>(string endpoint, object body, CancellationToken cancel = default, bool useConnectionHandler = true)
    {
        // Serialized as the body's runtime type, so an anonymous object passed as object keeps all
        // its properties.
        using var request = new HttpRequestMessage(HttpMethod.Post, Config.CurrentBaseUrl + endpoint)
        {
            Content = JsonContent.Create(body, body.GetType(), options: JsonOptions)
        };
        // The device id is fetched anew for every request.
        request.Headers.Add("X-Device-Id", await _deviceService.GetDeviceIdAsync());
        try
        {
            using var response = await _httpClient.SendAsync(request, cancel);
            _logger.LogDebug($"[API] POST {endpoint}: {(int)response.StatusCode}");
            if (!response.IsSuccessStatusCode)
            {
                // Giving this exception a status code keeps it out of the catch below. That catch
                // takes only failures that got no reply at all, where StatusCode is null.
                throw new HttpRequestException($"POST {endpoint}: {(int)response.StatusCode} {response.ReasonPhrase}",
                    null, response.StatusCode);
            }

            return (await response.Content.ReadFromJsonAsync<T>(JsonOptions, cancel))!;
        }
        catch (HttpRequestException ex) when (useConnectionHandler && ex.StatusCode is null)
        {
            // The handler's exception replaces the original, carrying 503 with the original as
            // inner exception. With useConnectionHandler false, the original propagates unchanged.
            throw _connectionErrorHandler.Handle(endpoint, ex);
        }
    }
}
