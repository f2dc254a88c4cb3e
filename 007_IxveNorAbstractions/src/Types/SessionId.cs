/*
 * Wraps a session id string that, after all spaces are removed, is not whitespace and has at least
 * 32 characters. TryParse, Parse and NewSessionId are the only ways to build a non-default value.
 * Equality compares the text ordinally and case-sensitively. default(SessionId) has a null Value,
 * which ToString and the string conversion turn into an empty string.
 */
using System;

namespace IxveNor.Abstractions.Types
{
    public readonly struct SessionId
    {
        const int MinimalSessionIdLength = 32;

        SessionId(String value)
        {
            this.Value = value;
        }

        String Value { get; }

        public override Boolean Equals(Object obj)
        {
            if (obj is SessionId toCompare)
            {
                return this.Value == toCompare.Value;
            }

            return false;
        }

        public override Int32 GetHashCode()
        {
            // Uses the string's own hash, which matches the ordinal == in Equals; a default
            // instance hashes to 0.
            return this.Value?.GetHashCode() ?? default;
        }

        public static Boolean operator ==(SessionId left, SessionId right)
        {
            return left.Equals(right);
        }

        public static Boolean operator !=(SessionId left, SessionId right)
        {
            return !(left == right);
        }

        public override String ToString()
        {
            return this.Value ?? String.Empty;
        }

        public static implicit operator String(SessionId sessionId)
        {
            return sessionId.Value ?? String.Empty;
        }

        public static SessionId NewSessionId()
        {
            // The "N" format gives 32 hex digits with no hyphens, exactly the minimal length.
            var text = Guid.NewGuid().ToString(@"N");
            return Parse(text);
        }

        static Boolean IsValidSessionIdValue(String value)
        {
            if (String.IsNullOrWhiteSpace(value) || value.Length < MinimalSessionIdLength)
            {
                return false;
            }
            
            return true;
        }

         public static SessionId Parse(String value)
        {
            if (TryParse(value, out var result))
                return result;
            throw new InvalidOperationException("'" + value + "' ist kein valider Wert für eine SessionId");
        }

        static String AdjustSessionIdValue(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            return value.Replace(@" ", String.Empty);
        }

        public static Boolean TryParse(String value, out SessionId sessionId)
        {
            // Spaces are stripped before validation. For example, a 33-character value with one
            // space inside is shortened to 32 characters and accepted, while a 31-character value
            // is rejected.
            value = AdjustSessionIdValue(value);
            if (IsValidSessionIdValue(value))
            {
                sessionId = new SessionId(value);
                return true;
            }

            sessionId = default;
            return false;
        }
    }
}
