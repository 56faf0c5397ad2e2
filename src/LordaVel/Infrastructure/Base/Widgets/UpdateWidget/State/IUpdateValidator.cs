using LordaVel.Services;

namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget.State
{
    /// <summary>
    /// Валидация обновлений для предотвращения недопустимых переходов состояний
    /// </summary>
    public interface IUpdateValidator
    {
        /// <summary>
        /// Проверяет корректность информации об обновлении
        /// </summary>
        /// <param name="updateInfo">Информация об обновлении</param>
        /// <param name="currentVersion">Текущая версия приложения</param>
        /// <returns>True если обновление валидно для установки</returns>
        bool ValidateUpdateInfo(AppUpdateInfo updateInfo, string currentVersion);
        
        /// <summary>
        /// Проверяет формат версии
        /// </summary>
        /// <param name="version">Строка версии для проверки</param>
        /// <returns>True если формат корректный</returns>
        bool IsValidVersionFormat(string version);
    }
}
