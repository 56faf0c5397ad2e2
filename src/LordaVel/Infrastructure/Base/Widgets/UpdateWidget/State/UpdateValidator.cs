/*
 * Decides whether fetched update info is acceptable. The checks run in order, and the first
 * failure returns false. The info needs a version of two to four numeric, dot-separated parts, a
 * positive build number, a release date at most seven days ahead of local time, and version text
 * that differs from the current version.
 */
using LordaVel.Services;

namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget.State
{
    public class UpdateValidator : IUpdateValidator
    {
        public bool ValidateUpdateInfo(AppUpdateInfo updateInfo, string currentVersion)
        {
            try
            {
                // Проверка на null и пустые строки
                if (string.IsNullOrEmpty(updateInfo?.Version))
                {
                    return false;
                }

                // Проверка формата версии
                if (!IsValidVersionFormat(updateInfo.Version))
                {
                    return false;
                }

                // Проверка номера сборки
                if (updateInfo.BuildNumber <= 0)
                {
                    return false;
                }

                // Проверка что дата релиза не слишком далеко в будущем
                if (updateInfo.ReleaseDate > DateTime.Now.AddDays(7))
                {
                    return false;
                }

                // Проверка что версия отличается от текущей
                if (string.Equals(updateInfo.Version, currentVersion, StringComparison.Ordinal))
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // Any exception yields false instead of propagating.
                return false;
            }
        }

        public bool IsValidVersionFormat(string version)
        {
            if (string.IsNullOrEmpty(version))
                return false;

            var parts = version.Split('.');
            // Example: 1.2.3 splits into 3 parts and passes. 1 (one part) and 1.2.3.4.5 (five
            // parts) fail here, and 1.2.x fails at the parse step.
            if (parts.Length < 2 || parts.Length > 4)
                return false;

            foreach (var part in parts)
            {
                if (!int.TryParse(part, out _))
                    return false;
            }

            return true;
        }
    }
}
