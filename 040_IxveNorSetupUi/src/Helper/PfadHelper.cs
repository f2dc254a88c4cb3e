/*
 * Resolves paths so they can be compared. Mapped drive letters become UNC paths through
 * WNetGetConnection. UNC paths that name a share on this machine are turned back into the share's
 * local folder through a WMI Win32_Share query. Paths are normalized to end in exactly one
 * separator. Failing Win32, WMI or DNS calls are swallowed and leave the input path in place.
 */
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace IxveNor.Setup.Ui.Helper {
    public static class PfadHelper {
        /// <summary>
        /// Overlap here means equality after normalization: the result is true when any other path,
        /// normalized the same way, matches pfad by IsEqual.
        /// </summary>
        public static bool CheckObPfadMitAnderenUeberlappt(ComparablePath pfad, List<ComparablePath> anderePfade) {
            if (ComparablePath.IsNullOrEmpty(pfad))
                return false;
            pfad = NormalisierePfad(pfad);
            // The other paths also go through ConvertToUnc, so a mapped drive and its UNC form can
            // match.
            anderePfade = anderePfade?.Select(NormalisierePfad).ToList();
            if (anderePfade == null)
                return false;
            return anderePfade.Any(andererPfad => !ComparablePath.IsNullOrEmpty(pfad) && andererPfad.IsEqual(pfad));
        }

        public static ComparablePath NormalisierePfad(ComparablePath pfad) {
            ConvertToUnc(ref pfad);
            // Trailing separators are trimmed and one is appended, so "C:\a" and "C:\a\\" both
            // become "C:\a\".
            var result = pfad?.NormalizedPath.TrimEnd(Path.DirectorySeparatorChar);
            return new ComparablePath(result + Path.DirectorySeparatorChar);
        }

        public static ComparablePath ErmittleLokalenPfad(ComparablePath pfad) {
            ConvertToUnc(ref pfad);
            // Only UNC results are resolved further; drive paths without a mapping come back
            // trimmed.
            if (pfad?.StartsWith(@"\\") == true) ConvertUncToLocalPath(ref pfad);

            return pfad;
        }

        private static void ConvertUncToLocalPath(ref ComparablePath pfad) {
            var orginal = pfad;
            try {
                pfad = pfad?.Remove(@"\\");
                var pfadParts = pfad?.GetDirectories();
                // Fewer than two parts means there is no server and share name, so the path stays
                // unchanged.
                if (pfadParts == null || pfadParts != null && pfadParts.Length < 2) {
                    pfad = orginal;
                    return;
                }
                var scopePath = @"\\" + pfadParts[0] + @"\root\cimv2";
                // Backslashes and quotes are escaped for the WQL string literal.
                var shareName = pfadParts[1].Replace(@"\", @"\\").Replace("'", @"\'");
                var selectQueryPath = "Select * From Win32_Share Where Name = '" + shareName + "'";
                var ms = new ManagementScope(scopePath);
                var sq = new System.Management.SelectQuery(selectQueryPath);
                var mos = new ManagementObjectSearcher(ms, sq);
                var localPfad = string.Empty;
                var host = string.Empty;
                // With several matches the last one wins; with none, host stays empty and the
                // original is restored below.
                foreach (ManagementObject mo in mos.Get()) {
                    localPfad = mo["path"].ToString();
                    host = mo.Scope.Path.Server;
                }
                // Remaining parts are appended, e.g. \\srv\daten\a\b with share folder D:\Daten
                // gives D:\Daten\a\b.
                if (pfadParts.Length > 2)
                    for (var i = 2; i < pfadParts.Length; i++)
                        localPfad = localPfad?.EndsWith(@"\") == true ? localPfad + pfadParts[i] : localPfad + @"\" + pfadParts[i];

                if (!string.IsNullOrEmpty(host) && IsLocalIpAddress(host)) {
                    pfad = new ComparablePath(localPfad);
                    return;
                }

                pfad = orginal;
            } catch (Exception) {
                pfad = orginal;
            }
        }

        /// <summary>
        /// True if any address of host is loopback or one of this machine's own addresses; DNS
        /// errors give false.
        /// </summary>
        private static bool IsLocalIpAddress(string host) {
            try {
                // get host IP addresses
                var hostIPs = Dns.GetHostAddresses(host);
                // get local IP addresses
                var localIPs = Dns.GetHostAddresses(Dns.GetHostName());
                // test if any host IP equals to any local IP or to localhost
                foreach (var hostIP in hostIPs) {
                    // is localhost
                    if (IPAddress.IsLoopback(hostIP)) return true;
                    // is local address
                    if (localIPs.Contains(hostIP)) return true;
                }
            } catch { }
            return false;
        }

        [DllImport("mpr.dll", EntryPoint = "WNetGetConnection", CharSet = CharSet.Auto)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int remoteSize);

        public static bool ConvertToUnc(ref ComparablePath pfad) {
            if (ComparablePath.IsNullOrEmpty(pfad))
                return false;
            var orginal = pfad;
            if (pfad?.NormalizedPath.Trim().Length == 0) {
                pfad = new ComparablePath("");
                return false;
            }
            try {
                var sb = new StringBuilder(500);
                var size = sb.Capacity;
                // The return code is ignored; an empty buffer alone signals that the drive has no
                // mapping.
                WNetGetConnection(pfad?.NormalizedPath.Substring(0, 2), sb, ref size);
                var uncDrive = sb.ToString();
                if (uncDrive.Length <= 0) {
                    pfad = new ComparablePath(pfad?.NormalizedPath.Trim());
                    return false;
                }
                // "Z:\a" with Z: mapped to \\srv\share becomes "\\srv\share\a"; only this case
                // returns true.
                pfad = new ComparablePath((uncDrive + pfad?.NormalizedPath.Substring(2)).Trim());
                return true;
            } catch (Exception) {
            }
            // Reached after an exception, e.g. when Substring fails on a path shorter than two
            // characters.
            pfad = orginal;
            return false;
        }
    }
}
