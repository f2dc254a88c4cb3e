/*
 * Produces sequential alphanumeric keys: an instance holds a current key and options, and
 * GetNextKey increments it from the rightmost character with digit and letter carries, then pads
 * or trims a leading character through ChangeLeadingChars. Static helpers step a key backwards,
 * strip non-digits and pick the larger of two keys by length, then by ordinal order.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace IxveNor.Erp.KeyGenerator
{
	public class AutoKey
	{
        #region constructor

        public AutoKey(string currentKey)
        {
			CurrentKey = currentKey;
		}
        #endregion

        #region properties

        /// <summary>
        /// These options can only be read inside the class, and only GetNextKey reads them, so they
        /// must be set before it is called.
        /// </summary>
        public char? LeadingChangeChar { private get; set; }

		public byte LeadingChangeMaxLength { private get; set; }

		public bool OnlyNumeric { private get; set; }

		public bool OnlyUpperCase { private get; set; }

		private string CurrentKey { get; set; }
		#endregion

		#region public methods

		/// <summary>
		/// A positive maxLength left-pads to that length without ever shortening, e.g. "7", '0', 3
		/// gives "007"; zero trims that char instead, so "007" gives "7". A null char or key
		/// returns the key unchanged.
		/// </summary>
		public static string ChangeLeadingChars(string key, char? leadingChar, byte maxLength = 0)
		{
			if (leadingChar != null && key != null)
			{
				if (maxLength > 0)
				{
					return key.PadLeft(maxLength, (char)leadingChar);
				}
				return key.TrimStart(new[] { (char)leadingChar });
			}
			return key;
		}

        /// <summary>
        /// From the right, the first char in 1-9, b-z or B-Z is decremented; 0, a or A wraps to 9,
        /// z or Z and borrows leftwards, and other chars are skipped. A borrow reaching the first
        /// char removes it, so "a0" gives "9" but "10" gives "09".
        /// </summary>
        public static string GetPreviousKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key) || key == "0")
                return "0";

            var newKey = new StringBuilder(key);
            for (var index = newKey.Length - 1; index >= 0; index--)
            {
                var currentChar = newKey[index];
                if (currentChar >= '1' && currentChar <= '9' ||
                    (currentChar >= 'b' && currentChar <= 'z') || (currentChar >= 'B' && currentChar <= 'Z'))
                {
                    --newKey[index];
                    break;
                }
                if (currentChar != '0' && currentChar != 'a' && currentChar != 'A')
                    continue;

                if (index == 0)
                {
                    newKey.Remove(0, 1);
                    break;
                }
                switch (currentChar)
                {
                    case '0':
                        newKey[index] = '9';
                        break;
                    case 'A':
                        newKey[index] = 'Z';
                        break;
                    default:
                        newKey[index] = 'z';
                        break;
                }
            }
            
            return newKey.ToString();
        }

		internal static bool IsCharValidForIncrement(char currentChar)
		{
			if ((currentChar < '0' || currentChar > '9') && (currentChar < 'a' || currentChar > 'z') && (currentChar < 'A' || currentChar > 'Z'))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only ASCII letters and digits increment; others return null. Wrapping 9, z or Z sets
		/// overflowChar to '1', 'a' or 'A', which GetNextKey prepends if the carry runs past the
		/// left end.
		/// </summary>
		internal static char? IncrementCharacter(char currentChar, out char? overflowChar)
		{
			overflowChar = null;
			char? nextChar = null;
			if (IsCharValidForIncrement(currentChar))
			{
				switch (currentChar)
				{
					case '9':
						nextChar = '0';
						overflowChar = '1';
						break;
					case 'z':
						nextChar = 'a';
						overflowChar = 'a';
						break;
					case 'Z':
						nextChar = 'A';
						overflowChar = 'A';
						break;
					default:
						nextChar = (char)((short)currentChar + 1);
						break;
				}
			}
			return nextChar;
		}

        public static string RemoveNoneNumeric(string key)
        {
            var noneNumericRegex = new Regex(@"[^0-9]");
            return noneNumericRegex.Replace(key, string.Empty);
        }

		public string GetNextKey()
		{
			var currentKey = CurrentKey ?? string.Empty;
			if (OnlyNumeric)
			{
				currentKey = RemoveNoneNumeric(currentKey);
			}
			if (OnlyUpperCase)
			{
				currentKey = currentKey.ToUpper();
			}
			var result = string.Empty;
			// '?' marks a carry that no character produced. It is not a digit, so an invalid
			// rightmost char gets it inserted, and it becomes '1' below: "AB-" gives "AB-1", and
			// an empty key gives "1".
			const char nullChar = '?';
			char? overflowChar = nullChar;
			var stringBuilder = new StringBuilder();
			stringBuilder.Append(result);
			// The result is built in reverse. A digit carry into a letter inserts '1' beside the
			// letter instead of incrementing it, so "A9" gives "A10"; "Z" gives "AA" and "99"
			// gives "100".
			foreach (var currentChar in currentKey.Reverse())
			{
				if (overflowChar != null)
				{
					char? nextOverflowChar;
					var incrementChar = IncrementCharacter(currentChar, out nextOverflowChar);
					if (incrementChar == null || (char.IsDigit((char)overflowChar) && !char.IsDigit(currentChar)))
					{
						stringBuilder.Append(overflowChar);
						stringBuilder.Append(currentChar);
						overflowChar = null;
					}
					else
					{
						stringBuilder.Append(incrementChar);
						overflowChar = nextOverflowChar;
					}
				}
				else
				{
					stringBuilder.Append(currentChar);
				}
			}
			result = stringBuilder.ToString();
			if (overflowChar != null)
			{
				result += overflowChar;
			}
			result = new string(result.Replace(nullChar, '1').Reverse().ToArray());
			return ChangeLeadingChars(result, LeadingChangeChar, LeadingChangeMaxLength);
		}

		public static string GetMaxKey(string newKey, string oldKey)
		{
			newKey = GetNewKey(newKey);
			oldKey = oldKey ?? string.Empty;
			// The longer key wins; equal lengths compare ordinally, and ties return oldKey, so
			// "10" beats "9".
			if (newKey.Length > oldKey.Length || (newKey.Length == oldKey.Length && string.CompareOrdinal(newKey, oldKey) > 0))
			{
				return newKey;
			}
			return oldKey;
		}

		/// <summary>
		/// Wraps the instance method so that one call both configures and increments a key.
		/// </summary>
		public static string GetNextKey(string key, char? leadingChangeChar, byte leadingChangeMaxLength, bool onlyNumeric, bool onlyUpperCase)
		{
			var autoKey = new AutoKey(key)
			{
				OnlyNumeric = onlyNumeric,
				OnlyUpperCase = onlyUpperCase,
				LeadingChangeChar = leadingChangeChar,
				LeadingChangeMaxLength = leadingChangeMaxLength
			};
			return autoKey.GetNextKey();
		}

		#endregion

		#region private methods

		/// <summary>
		/// Null becomes empty, and trailing whitespace is dropped so that it does not count toward
		/// length in GetMaxKey.
		/// </summary>
		private static string GetNewKey(string newKey)
		{
			if (newKey != null)
				return newKey.TrimEnd();
			return string.Empty;
		}
		#endregion
	}
}
