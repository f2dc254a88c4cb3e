using System;

namespace IxveNor.Setup.Share.Helper.Setup;

public static class VersionHelper
{
    public static string ToShortString(this System.Version version)
    {
        return $"{version.Major}.{version.Minor}.{version.Build}";
    }

    public static string ToLongString(this System.Version version)
    {
        var start = string.Empty;
        if (version.Revision > 0)
        {
            start = $".{version.Revision}";
        }

        return $"{version.Major}.{version.Minor}.{version.Build}{start}";
    }
}
