/*
 * Validation attribute that delegates the check to a supplied function and keeps that function's
 * last result, for conversion into a ValueValidationViolation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IxveNor.Erp.Core.Validation
{
	public class ValueValidationAttribute : ValidationAttribute, IValidationComplexity
	{
		private Func<object, ValueValidationResult> ValidationFunc { get; }

		public ValueValidationAttribute(Func<object, ValueValidationResult> validationFunc, string itemLabel,
			string userErrorMessage, ValidationComplexity complexity)
		{
			ValidationFunc = validationFunc;
			ItemLabel = itemLabel;
			UserErrorMessage = userErrorMessage;
			Complexity = complexity;
		}

		public string ItemLabel { get; }
		public string UserErrorMessage { get; }
		public ValidationComplexity Complexity { get; }
		public ValueValidationResult LastValidationResult { get; private set; }

		public override bool IsValid(object value)
		{
			// A null function, or one returning null, counts as valid, and any result other than
			// Valid, such as KalkulatorError, fails. Every call overwrites LastValidationResult,
			// so an attribute instance that checks several values keeps only the latest outcome.
			LastValidationResult = ValidationFunc?.Invoke(value);
			return LastValidationResult == null || LastValidationResult.Type == ValueValidationResult.ResultType.Valid;
		}

		public class ValueValidationResult
		{
			public ValueValidationResult(ResultType resultType, string errorMessage = null)
			{
				Type = resultType;
				ErrorMessage = errorMessage;
			}

			public ResultType Type { get; }
			public string ErrorMessage { get; }

			public enum ResultType
			{
				Valid,
				Invalid,
				KalkulatorError,
				WrongResultType
			}
		}
	}
}
