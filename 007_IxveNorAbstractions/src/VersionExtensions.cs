using System;

namespace IxveNor.Abstractions
{
	public static class VersionExtensions
	{
        /// <summary>
        /// Formatiert eine <see cref="Version"/>.
        /// </summary>
        /// <param name="version">Eine gültige <see cref="Version"/>.</param>
        /// <returns>Eine Major.Minor.Build formatierter String.</returns>
        public static string GetDisplayText(this Version version)
        {
            return $@"{version.Major}.{version.Minor}.{version.Build}";
        }
	}
}
