/*
 * Base of all violations. Message asks the shared static StringConverterMethod first, then falls
 * back to the stored text when the converter is unset or returns null, and finally to an empty
 * string.
 */
namespace IxveNor.Erp.Core.Validation
{
	public abstract class ValidationViolation
	{
		public delegate string StringConverter(ValidationViolation violation);

		private string _message;

		public static StringConverter StringConverterMethod { get; set; }

		public string Message
		{
			get
			{
				return StringConverterMethod?.Invoke(this) ?? _message ?? string.Empty;
			}
			internal set
			{
				_message = value;
			}
		}

		public override string ToString()
		{
			return Message;
		}
	}
}
