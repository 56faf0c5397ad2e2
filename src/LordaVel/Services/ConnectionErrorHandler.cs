using System.Net;

namespace LordaVel.Services;

/// <summary>
/// A request that reached no server: logged, and reported as the server being unavailable (503), which callers retry.
/// </summary>
public class ConnectionErrorHandler
{
    private readonly LoggerService _logger;

    public ConnectionErrorHandler(LoggerService logger) => _logger = logger;

    /// <summary>
    /// Returns the exception instead of throwing it, so the caller does the throwing. The new
    /// exception carries status 503 and keeps the original as its inner exception.
    /// </summary>
    public HttpRequestException Handle(string endpoint, HttpRequestException exception)
    {
        _logger.LogWarning($"[CONNECTION] {endpoint}: no connection to {Config.CurrentBaseUrl}: {exception.Message}");
        return new HttpRequestException($"Server unavailable: {exception.Message}", exception, HttpStatusCode.ServiceUnavailable);
    }
}
