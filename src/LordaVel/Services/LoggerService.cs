/*
 * Writes log lines to Debug output, each prefixed with a level tag and a UTC timestamp. Each level
 * has its own ServiceLocator flag, read on every call, that switches it on or off. Debug.WriteLine
 * is compiled only into builds that define DEBUG, so other builds print nothing.
 */
using System.Diagnostics;
using LordaVel.Infrastructure.Base;

namespace LordaVel.Services
{
    public class LoggerService
    {
        public void LogInformation(string message)
        {
            if (!ServiceLocator.ShowInformation)
                return;

            Debug.WriteLine($"[INFO] {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} - {message}");
        }

        public void LogWarning(string message)
        {
            if (!ServiceLocator.ShowWarning)
                return;

            Debug.WriteLine($"[WARN] {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} - {message}");
        }

        public void LogError(string message, Exception? exception = null)
        {
            if (!ServiceLocator.ShowError)
                return;

            // When an exception is given, errors append it and its stack trace; LogCritical
            // appends only the exception.
            if (exception == null)
                Debug.WriteLine($"[ERROR] {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} - {message}");
            else
                Debug.WriteLine($"[ERROR] {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} - {message}\nException: {exception}\nStackTrace{exception.StackTrace}");
        }

        public void LogDebug(string message)
        {
            if (!ServiceLocator.ShowDebug)
                return;

            Debug.WriteLine($"[DEBUG] {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} - {message}");
        }

        public void LogCritical(string message, Exception? exception = null)
        {
            if (!ServiceLocator.ShowCritical)
                return;

            if (exception == null)
                Debug.WriteLine($"[CRITICAL] {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} - {message}");
            else
                Debug.WriteLine($"[CRITICAL] {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} - {message}\nException: {exception}");
        }
    }
}
