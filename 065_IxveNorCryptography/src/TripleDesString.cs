/*
 * Holds a string only in encrypted form, where values can come from plain text encrypted through
 * one shared, lazily created TripleDES instance or from existing ciphertext taken as is. Null and
 * empty input both become a null Encrypted, the same state as default(TripleDesString). Equality
 * and hashing look at the ciphertext alone.
 */
using System;

namespace IxveNor.Cryptography
{
    public struct TripleDesString : IEquatable<TripleDesString>
    {
        /// <summary>
        /// Shared by every value and created on first read of TripleDes.
        /// </summary>
        private static TripleDES _TripleDes;

        private TripleDesString(string encrypted)
        {
            this.Encrypted = encrypted;
        }

        private static TripleDES TripleDes
        {
            get
            {
                if (_TripleDes == null)
                    _TripleDes = new TripleDES();
                return _TripleDes;
            }
        }

        public string Encrypted { get; }

        public static TripleDesString FromDecrypted(string decryptedText)
        {
            // FromDecrypted("") and FromEncrypted(null) both yield a null Encrypted, so they
            // compare equal to each other and to the default value.
            return new TripleDesString(string.IsNullOrEmpty(decryptedText) ? null : TripleDes.EncryptText(decryptedText));
        }

        public static TripleDesString FromEncrypted(string encryptedText)
        {
            return new TripleDesString(string.IsNullOrEmpty(encryptedText) ? null : encryptedText);
        }

        public string GetDecrypted()
        {
            if (this.Encrypted == null)
                return null;
            return TripleDes.DecryptText(this.Encrypted);
        }

        public bool IsEmpty()
        {
            // This decrypts on every call, so it is true both for a null Encrypted and for
            // ciphertext whose plain text is empty.
            return string.IsNullOrEmpty(GetDecrypted());
        }

        public static bool operator ==(TripleDesString a, TripleDesString b)
        {
            // Plain string equality on ciphertext, so two values with the same plain text are
            // equal only if their encrypted strings match.
            return a.Encrypted == b.Encrypted;
        }

        public static bool operator !=(TripleDesString a, TripleDesString b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            if (obj is TripleDesString)
            {
                var other = (TripleDesString)obj;
                return Equals(other);
            }
            return false;
        }

        public bool Equals(TripleDesString other)
        {
            return this == other;
        }

        public override int GetHashCode()
        {
            // Null ciphertext hashes to 0, so all empty values share one hash, as their equality
            // requires.
            return this.Encrypted?.GetHashCode() ?? 0;
        }
    }
}
