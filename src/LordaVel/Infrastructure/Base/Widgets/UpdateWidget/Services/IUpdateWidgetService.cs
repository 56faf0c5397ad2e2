using LordaVel.Services;
using System.Threading.Tasks;

namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget.Services;

/// <summary>
/// Dependencies come in through Initialize and can be replaced later through UpdateServices, which
/// takes the same parameter types. ReinitializeWidgetAsync is the full re-run, while
/// InitializeWidgetAsync only sets up widget state.
/// </summary>
public interface IUpdateWidgetService
{
    /// <summary>
    /// Инициализирует сервис с зависимостями
    /// </summary>
    void Initialize(AppUpdateService appUpdateService, IVersionService versionService);

    /// <summary>
    /// Обновляет сервисы (для переинициализации)
    /// </summary>
    void UpdateServices(AppUpdateService appUpdateService, IVersionService versionService);

    /// <summary>
    /// Асинхронная инициализация состояния виджета
    /// </summary>
    Task InitializeWidgetAsync();

    /// <summary>
    /// Полная переинициализация виджета
    /// </summary>
    Task ReinitializeWidgetAsync();

    /// <summary>
    /// Принудительно проверяет наличие обновлений
    /// </summary>
    Task CheckForUpdatesAsync();

    /// <summary>
    /// Принудительно сбрасывает кеш версии и обновляет информацию
    /// </summary>
    void ForceRefreshVersionInfo();

    /// <summary>
    /// Проверяет завершение установки обновления при возврате в приложение
    /// </summary>
    Task CheckForAppUpdateCompletionAsync();
}
