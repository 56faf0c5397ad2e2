namespace LordaVel.Services;

/// <summary>
/// Информация об обновлении приложения
/// </summary>
public class AppUpdateInfo
{
    /// <summary>
    /// Версия приложения
    /// </summary>
    public string Version { get; set; } = string.Empty;

    /// <summary>
    /// Номер сборки
    /// </summary>
    public int BuildNumber { get; set; }

    /// <summary>
    /// Описание обновления
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Ссылка для загрузки
    /// </summary>
    public string DownloadUrl { get; set; } = string.Empty;

    /// <summary>
    /// Обязательное обновление
    /// </summary>
    public bool IsMandatory { get; set; }

    /// <summary>
    /// Дата выпуска
    /// </summary>
    public DateTime ReleaseDate { get; set; }

    /// <summary>
    /// Примечания к выпуску
    /// </summary>
    public string ReleaseNotes { get; set; } = string.Empty;

    /// <summary>
    /// Проверяет, является ли эта версия новее текущей
    /// </summary>
    public bool IsNewerThan(string currentVersion)
    {
        // An empty current version never counts as older, so no update is reported.
        if (string.IsNullOrEmpty(currentVersion))
            return false;

        return CompareVersions(Version, currentVersion) > 0;
    }

    /// <summary>
    /// Сравнивает две версии в формате x.y.z
    /// </summary>
    private static int CompareVersions(string version1, string version2)
    {
        // An empty version on either side compares as equal.
        if (string.IsNullOrEmpty(version1) || string.IsNullOrEmpty(version2))
            return 0;

        var parts1 = version1.Split('.');
        var parts2 = version2.Split('.');

        // Only the shared leading parts are compared. Example: "1.2.10" vs "1.2.9" compares 10 to
        // 9, so the first is newer. On a tie the longer one compares greater: "1.2.0" beats "1.2".
        var maxLength = Math.Min(parts1.Length, parts2.Length);

        for (var i = 0; i < maxLength; i++)
        {
            // A non-numeric part on either side is skipped, so "1.x" vs "1.5" ties on that part.
            if (!int.TryParse(parts1[i], out var num1) || !int.TryParse(parts2[i], out var num2))
                continue;

            var comparison = num1.CompareTo(num2);
            if (comparison != 0)
                return comparison;
        }

        // Если одна версия длиннее, считаем её старше
        return parts1.Length.CompareTo(parts2.Length);
    }
}
