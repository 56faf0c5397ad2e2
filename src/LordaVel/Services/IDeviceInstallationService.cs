/*
 * Contract for device identity, a settable token and building a tagged installation record.
 */
using LordaVel.Infrastructure.Base.Models;

namespace LordaVel.Services;

public interface IDeviceInstallationService
{
    string Token { get; set; }
    string GetDeviceId();
    DeviceInstallation GetDeviceInstallation(params string[] tags);
    public bool NotificationsSupported { get; }
}
