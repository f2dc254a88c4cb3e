/*
 * Tests AttributeValidator over a hand-built IDependency that supplies property names, values,
 * DataAnnotations attributes and the names of changed properties. One validator serves all checks:
 * Validate looks only at changed properties, ValidateAll at every property, and ValidateProperty
 * at one property, each time reading the current values.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using IxveNor.AttributeValidation;
using Xunit;

namespace IxveNor.Tests.AttributeValidation
{
    public class AttributeValidatorTests
    {
        /// <summary>
        /// Stands in for a form: the validator learns property names, values, attributes and
        /// changes only through these members.
        /// </summary>
        private class Formular : AttributeValidator.IDependency
        {
            public Dictionary<string, object> Werte { get; } = new Dictionary<string, object>();
            public List<string> Geaendert { get; } = new List<string>();

            /// <summary>
            /// Geaendert decides which properties Validate checks.
            /// </summary>
            public string[] GetChangedPropertyNames() => Geaendert.ToArray();
            public string[] GetPropertyNames() => new[] { "Name", "Plz" };
            public object GetPropertyValue(string propertyName) => Werte.TryGetValue(propertyName, out var wert) ? wert : null;

            /// <summary>
            /// Name allows at most five characters, all capital letters; Plz is required and must
            /// be four digits.
            /// </summary>
            public ValidationAttribute[] GetPropertyAttributes(string propertyName) =>
                propertyName == "Name"
                    ? new ValidationAttribute[] { new StringLengthAttribute(5), new RegularExpressionAttribute("[A-Z]+") }
                    : new ValidationAttribute[] { new RequiredAttribute(), new RegularExpressionAttribute(@"\d{4}") };
        }

        [Fact]
        public void ReportsFailedDataAnnotations()
        {
            var formular = new Formular();
            // zulange has seven lower-case letters, so it fails both the length limit and the
            // capital-letter pattern.
            formular.Werte["Name"] = "zulange";
            formular.Geaendert.Add("Name");
            var validator = new AttributeValidator(formular);

            // Only Name is checked, and only its first failing attribute is reported, which is
            // StringLengthAttribute because it is listed first.
            var changed = validator.Validate();
            Assert.Equal(new[] { "Name" }, changed.Keys);
            Assert.IsType<StringLengthAttribute>(changed["Name"].Single());

            // With onlyFirstInvalidAttribute false both failures of Name are reported; the missing
            // Plz fails only Required, because RegularExpressionAttribute lets null through.
            var all = validator.ValidateAll(onlyFirstInvalidAttribute: false);
            Assert.Equal(2, all["Name"].Count);
            Assert.IsType<RequiredAttribute>(all["Plz"].Single());

            // 8000 meets both rules for Plz.
            formular.Werte["Plz"] = "8000";
            Assert.Empty(validator.ValidateProperty("Plz"));
            formular.Geaendert.Clear();
            // With no changed names Validate reports nothing, although Name is still invalid.
            Assert.Empty(validator.Validate());
        }
    }
}
