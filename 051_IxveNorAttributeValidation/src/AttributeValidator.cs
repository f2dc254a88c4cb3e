/*
 * Checks data-annotation attributes on properties that an injected dependency describes, and
 * reports the attributes that fail. Validate covers only the changed property names and
 * ValidateAll covers every name. Both pass through ValidateProperties, which calls
 * ValidateProperty for each name. The dependency supplies the names, values and attributes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace IxveNor.AttributeValidation
{
    public class AttributeValidator
    {
        public AttributeValidator(IDependency dependency)
        {
            Dependency = dependency;
        }
        public IDependency Dependency { get; }

        public Dictionary<string, List<ValidationAttribute>> Validate(bool onlyFirstInvalidAttribute = true) =>
            ValidateProperties(Dependency.GetChangedPropertyNames(), onlyFirstInvalidAttribute);

        public Dictionary<string, List<ValidationAttribute>> ValidateAll(bool onlyFirstInvalidAttribute = true) =>
            ValidateProperties(Dependency.GetPropertyNames(), onlyFirstInvalidAttribute);

        public List<ValidationAttribute> ValidateProperty(string propertyName, bool onlyFirstInvalidAttribute = true)
        {
            var invalidAttributes = new List<ValidationAttribute>();

            foreach (var attribute in Dependency.GetPropertyAttributes(propertyName))
            {
                // The value is fetched again for each attribute, so a property with three
                // attributes leads to three GetPropertyValue calls.
                var value = Dependency.GetPropertyValue(propertyName);
                if (!attribute.IsValid(value))
                {
                    invalidAttributes.Add(attribute);
                    // With the default of true, the list holds at most one attribute: the first
                    // failing one in the order the dependency returns them.
                    if (onlyFirstInvalidAttribute)
                    {
                        break;
                    }
                }
            }
            return invalidAttributes;
        }

        private Dictionary<string, List<ValidationAttribute>> ValidateProperties(string[] propertyNames,
            bool onlyFirstInvalidAttribute)
        {
            var invalidProperties = new Dictionary<string, List<ValidationAttribute>>();

            foreach (var propertyName in propertyNames)
            {
                var attributes = ValidateProperty(propertyName, onlyFirstInvalidAttribute);
                // Names whose attributes all pass are left out, so an empty dictionary means every
                // checked property is valid.
                if (attributes.Count > 0)
                {
                    // Dictionary.Add throws ArgumentException if a failing name appears twice in
                    // propertyNames.
                    invalidProperties.Add(propertyName, attributes);
                }
            }

            return invalidProperties;
        }

        public interface IDependency
        {
            string[] GetChangedPropertyNames();
            string[] GetPropertyNames();
            object GetPropertyValue(string propertyName);
            ValidationAttribute[] GetPropertyAttributes(string propertyName);
        }
    }
}
