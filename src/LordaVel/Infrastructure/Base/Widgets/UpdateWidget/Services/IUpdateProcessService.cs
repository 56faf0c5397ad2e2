using System.Threading.Tasks;

namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget.Services;

/// <summary>
/// Сервис для управления процессом обновления
/// </summary>
public interface IUpdateProcessService
{
    /// <summary>
    /// Выполняет полный процесс обновления приложения
    /// </summary>
    Task ExecuteUpdateAsync();
    
    /// <summary>
    /// Отменяет загрузку обновления
    /// </summary>
    Task CancelDownloadAsync();
}
