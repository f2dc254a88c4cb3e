/*
 * Wraps a user identifier string as an IMemberIdentifier, and turns sequences of strings into such
 * identifiers.
 */
using System;
using System.Collections.Generic;

namespace IxveNor.Abstractions.Types
{
    public readonly struct UserIdentifier : IMemberIdentifier
    {
        public UserIdentifier(String value)
        {
            this.Value = value;
        }

        public String Value { get; }

        public override String ToString()
        {
            return this.Value ?? String.Empty;
        }

        public static implicit operator String(UserIdentifier u)
        {
            return u.Value;
        }

        /// <summary>
        /// Returns null for null or empty text; the public constructor does no such check.
        /// </summary>
        public static UserIdentifier? CreateOrNull(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return null;
            }

            return new UserIdentifier(value);
        }
    }

    public static class UserIdentifierExtensions
    {
        /// <summary>
        /// Lazy: each text is wrapped only when enumerated, with no filtering, so null or empty
        /// entries become identifiers with that Value.
        /// </summary>
        public static IEnumerable<UserIdentifier> ToUserIdentifiers(this IEnumerable<String> userIdentifierTexts)
        {
            foreach (var userIdentifierText in userIdentifierTexts)
            {
                yield return new UserIdentifier(userIdentifierText);
            }
        }
    }
}
