using Microsoft.Maui.Networking;

namespace LordaVel.Services;

/// <summary>
/// Whether the phone has internet access.
/// </summary>
public class ConnectivityService
{
    /// <summary>
    /// Only NetworkAccess.Internet counts, so constrained or local-only access returns false. Even
    /// when this is true, the API server may still be unreachable.
    /// </summary>
    public Task<bool> CheckInternetConnectionAsync() =>
        Task.FromResult(Connectivity.Current.NetworkAccess == NetworkAccess.Internet);
}
