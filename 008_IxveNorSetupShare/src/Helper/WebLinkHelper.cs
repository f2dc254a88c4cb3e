/*
 * Opens web links with the operating system's default handler, and only for absolute http or https
 * URLs. Failures are logged through the optional logger instead of being thrown.
 */
namespace IxveNor.Setup.Share.Helper;

using System;
using System.Diagnostics;

using IxveNor.Setup.Share.Interfaces;

public static class WebLinkHelper
{
    public static void OpenLinkInDefaultBrowser(string url, ILogging? logging = null)
    {
        try
        {
            if (!string.IsNullOrEmpty(url) && IsValidUrl(url!))
            {
                Process.Start(new ProcessStartInfo(url));
            }
        }
        catch (Exception e)
        {
            logging?.Exception($"OpenLinkInDefaultBrowser Error", e);
        }
    }

    public static bool IsValidUrl(this string url)
    {
        // Relative URLs and other schemes such as file or mailto return false.
        return Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }
}
