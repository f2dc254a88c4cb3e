/*
 * Creates attached properties that turn a resource key into a dynamic resource reference on
 * another dependency property.
 */
using System;
using System.Windows;

namespace IxveNor.Setup.Ui.Controls.Helper.ResourceKeyBinding
{
    public static class ResourceKeyBindingPropertyFactory
    {
        public static DependencyProperty CreateResourceKeyBindingProperty(DependencyProperty boundProperty, Type ownerClass)
        {
            // Example: Image.SourceProperty gives the name "SourceResourceKeyBinding".
            var propertyName = $"{boundProperty.Name}ResourceKeyBinding";

            return DependencyProperty.RegisterAttached(
                propertyName,
                typeof(object),
                ownerClass,
                new PropertyMetadata(
                    null,
                    (dp, e) =>
                    {
                        // Objects that are not FrameworkElements ignore the new key; for the rest,
                        // the bound property then tracks the resource stored under that key.
                        var uiElement = dp as FrameworkElement;

                        if (uiElement == null)
                        {
                            return;
                        }

                        // This is the part where an actual resource reference value is passed.
                        uiElement.SetResourceReference(boundProperty, e.NewValue);
                    }));
        }
    }
}
