using System;

namespace IxveNor.Setup.Models.Extensions
{
	public static class VersionExtensions
	{
		/// <summary>
		/// Reads a version such as "1.2.3.4"; gives null for null or text that is no version.
		/// </summary>
		public static Version ToVersion(this string version)
		{
			return Version.TryParse(version?.Trim(), out var result) ? result : null;
		}

		/// <summary>
		/// Major.Minor.Build, without the revision, e.g. 24.1.3.
		/// </summary>
		public static string ToShortString(this Version version)
		{
			return $"{version.Major}.{version.Minor}.{version.Build}";
		}
	}
}
