/*
 * Data entry for the update history: version, install date and success flag; the parameterless
 * constructor defaults to an empty version, the current time and false.
 */
namespace LordaVel.Infrastructure.Base.ViewModels;

public class UpdateHistoryItem
{
    public string Version { get; set; }
    public DateTime InstallDate { get; set; }
    public bool Success { get; set; }

    public UpdateHistoryItem()
    {
        Version = string.Empty;
        InstallDate = DateTime.Now;
        Success = false;
    }

    public UpdateHistoryItem(string version, DateTime installDate, bool success)
    {
        Version = version;
        InstallDate = installDate;
        Success = success;
    }
}
