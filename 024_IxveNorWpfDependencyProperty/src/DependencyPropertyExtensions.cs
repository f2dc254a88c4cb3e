/*
 * Attaches a change callback or a new default value to a dependency property for one owner type.
 * Both public methods get fresh, empty metadata of the same class as the property's metadata on
 * its original owner, set one member on it, then register it; they return false without
 * registering when no such metadata can be made.
 */
namespace IxveNor.Wpf.DependencyProperty
{
    using System;
    using System.Windows;

    public static class DependencyPropertyExtensions
    {
        public static bool TryAddChangedCallback(this DependencyProperty dependencyProperty, Type ownerType, PropertyChangedCallback propertyChangedCallback)
        {
            PropertyMetadata replacement;

            if (!TryCreateReplacementMetadata(dependencyProperty, out replacement))
            {
                return (false);
            }

            replacement.PropertyChangedCallback += propertyChangedCallback;

            // Adding ownerType as an owner with this metadata makes the callback apply to that
            // type, not to the property's existing owners.
            dependencyProperty.AddOwner(ownerType, replacement);

            return (true);
        }

        public static bool TryOverrideDefaultValue(this DependencyProperty dependencyProperty, Type ownerType, object defaultValue)
        {
            PropertyMetadata replacement;

            if (!TryCreateReplacementMetadata(dependencyProperty, out replacement))
            {
                return (false);
            }

            replacement.DefaultValue = defaultValue;

            dependencyProperty.OverrideMetadata(ownerType, replacement);

            return (true);
        }

        static bool TryCreateReplacementMetadata(DependencyProperty dependencyProperty, out PropertyMetadata metadata)
        {
            // Read-only properties are refused before their metadata is looked at.
            if (dependencyProperty.ReadOnly)
            {
                metadata = null;
                return (false);
            }

            // The class is matched exactly, so a subclass of FrameworkPropertyMetadata reaches the
            // final branch and fails.
            var baseType = dependencyProperty.GetMetadata(dependencyProperty.OwnerType).GetType();

            if (baseType == typeof(FrameworkPropertyMetadata))
            {
                metadata = new FrameworkPropertyMetadata();
            }
            else if (baseType == typeof(UIPropertyMetadata))
            {
                metadata = new UIPropertyMetadata();
            }
            else if (baseType == typeof(PropertyMetadata))
            {
                metadata = new PropertyMetadata();
            }
            else
            {
                metadata = null;
                return (false);
            }

            return (true);
        }
    }
}
