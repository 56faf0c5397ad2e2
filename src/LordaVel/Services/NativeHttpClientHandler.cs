using System.Net;

namespace LordaVel.Services;

/// <summary>
/// The HTTP handler on Android: decompresses gzip/deflate replies (the client asks for them) and, only when asked,
/// accepts any server certificate.
/// </summary>
public class NativeHttpClientHandler : HttpClientHandler
{
    public NativeHttpClientHandler(bool bypassSslValidation)
    {
        // With AutomaticDecompression set, the handler asks for gzip and deflate and inflates the
        // replies before they are read.
        AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        if (bypassSslValidation)
        {
            ServerCertificateCustomValidationCallback = DangerousAcceptAnyServerCertificateValidator;
        }
    }
}
