using System;
using System.Diagnostics;

namespace IxveNor.Setup.Models.Extensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// Turns a file URL or path into a directory: a leading "file:///" (or "file:\\\") is
		/// removed, slashes become backslashes, and a path whose last part has an extension gives
		/// its directory, e.g. "file:///C:/App/app.exe" gives "C:\App".
		/// </summary>
		public static string RemoveFilePrefixAndGetDirectory(this string wert)
		{
			var val = wert;
			// Both prefixes are tested against the original input, so at most one of them is
			// removed.
			if (wert?.StartsWith("file:///", StringComparison.InvariantCultureIgnoreCase) == true)
			{
				val = val.Substring("file:///".Length);
			}
			if (wert?.StartsWith("file:\\\\\\", StringComparison.InvariantCultureIgnoreCase) == true)
			{
				val = val.Substring("file:\\\\\\".Length);
			}

			val = val?.Replace(@"/", @"\");
			var lastSeparator = val?.LastIndexOf('\\') ?? -1;
			var extension = val?.Substring(lastSeparator + 1).LastIndexOf('.') ?? -1;
			if (extension >= 0 && lastSeparator + 1 + extension < val.Length - 1)
			{
				val = lastSeparator < 0 ? string.Empty : val.Substring(0, lastSeparator);
				// "C:\app.exe" gives "C:\", not "C:".
				if (val.EndsWith(":"))
				{
					val += @"\";
				}
			}

			return val;
		}

		/// <summary>
		/// Opens the text with the shell, i.e. in the default browser, when it is an absolute http
		/// or https URL; any other text is left alone.
		/// </summary>
		public static void OpenInBrowserWhenUrl(this string text)
		{
			if (Uri.TryCreate(text, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
			}
		}
	}
}
