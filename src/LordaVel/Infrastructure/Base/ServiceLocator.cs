using LordaVel.Services;

namespace LordaVel.Infrastructure.Base;

/// <summary>
/// The app's services for the code that is not created by them (view models, helpers), and the logger with its switches.
/// </summary>
public static class ServiceLocator
{
    private static IServiceProvider? _services;

    /// <summary>
    /// A fresh logger exists before Initialize, so early logging works. Initialize replaces it only
    /// if the provider has one registered.
    /// </summary>
    public static LoggerService Logger { get; private set; } = new();

    public static bool ShowInformation { get; set; }
    public static bool ShowDebug { get; set; }
    public static bool ShowWarning { get; set; }
    public static bool ShowError { get; set; }
    public static bool ShowCritical { get; set; }

    public static void Initialize(IServiceProvider services)
    {
        _services = services;
        Logger = services.GetService<LoggerService>() ?? Logger;
    }

    /// <summary>
    /// This returns default both before Initialize and when the type is not registered.
    /// </summary>
    public static T? GetService<T>() => _services is null ? default : (T?)_services.GetService(typeof(T));
}
