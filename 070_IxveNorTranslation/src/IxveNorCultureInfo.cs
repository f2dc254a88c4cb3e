/*
 * Acts as a culture that formats like the machine's installed UI culture but shows a chosen name
 * and is identified by a case-insensitive string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IxveNor.Translation
{
    internal class IxveNorCultureInfo : CultureInfo
    {
        private readonly string _displayName;

        /// <summary>
        /// When displayName is null, the identifier is shown instead.
        /// </summary>
        public IxveNorCultureInfo(string identifier, string displayName = null) : base(InstalledUICulture.Name)
        {
            Identifier = identifier;
            _displayName = displayName == null ? identifier : displayName;
        }

        public string Identifier { get; }

        public override string DisplayName => _displayName;
        public override string NativeName => _displayName;
        public override string EnglishName => _displayName;

        public override bool Equals(object obj)
        {
            var other = obj as IxveNorCultureInfo;

            // Only the identifier counts, so "EN" and "en" are equal even if their base cultures
            // differ.
            return other != null && String.Equals(Identifier, other.Identifier, StringComparison.OrdinalIgnoreCase);

        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals so equal identifiers hash alike; a
            // null identifier hashes to 0.
            return Identifier == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Identifier);
        }
        /// <summary>
        /// The default comparer treats two nulls as equal and one null as unequal before calling
        /// Equals.
        /// </summary>
        public static bool operator ==(IxveNorCultureInfo left, IxveNorCultureInfo right) => EqualityComparer<IxveNorCultureInfo>.Default.Equals(left, right);
        public static bool operator !=(IxveNorCultureInfo left, IxveNorCultureInfo right) => !(left == right);
    }
}
