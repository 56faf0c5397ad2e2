/*
 * Implements the global exception hook. It logs the exception to the injected ILogger and also as
 * a debug line when a ServiceLocator logger exists, then returns a completed task.
 */
using LordaVel.Infrastructure.Base;
using Microsoft.Extensions.Logging;

namespace LordaVel.Services
{
    public class GlobalExceptionHandler : IGlobalExceptionHandler
    {
        private readonly ILogger<GlobalExceptionHandler> _logger;

        public GlobalExceptionHandler(ILogger<GlobalExceptionHandler> logger)
        {
            _logger = logger;
        }

        public Task HandleExceptionAsync(Exception exception)
        {
            try
            {
                _logger.LogError(exception, "Unhandled exception occurred");
                ServiceLocator.Logger?.LogDebug($"Global Exception Handler: {exception}");
            }
            catch (Exception ex)
            {
                // A failure while logging is reported as debug and swallowed, so the handler does
                // not rethrow it.
                ServiceLocator.Logger?.LogDebug($"Error in GlobalExceptionHandler: {ex.Message}");
            }

            return Task.CompletedTask;
        }
    }
}
