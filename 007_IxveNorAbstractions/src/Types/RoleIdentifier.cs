/*
 * Wraps a role identifier string as an IMemberIdentifier. The constructor accepts null or empty
 * text, while CreateOrNull returns null for those. ToString maps a null Value to an empty string,
 * but the implicit string conversion returns Value as is, null included.
 */
using System;

namespace IxveNor.Abstractions.Types
{
    public readonly struct RoleIdentifier : IMemberIdentifier
    {
        public RoleIdentifier(String value)
        {
            this.Value = value;
        }

        public String Value { get; }

        public override String ToString()
        {
            return this.Value ?? String.Empty;
        }

        public static implicit operator String(RoleIdentifier roleIdentifier)
        {
            return roleIdentifier.Value;
        }

        public static RoleIdentifier? CreateOrNull(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return null;
            }

            return new RoleIdentifier(value);
        }
    }
}
