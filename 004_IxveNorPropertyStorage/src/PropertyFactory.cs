/*
 * Extension methods fill a PropertyStore with entries and route each source's change notifications
 * into the store's PropertyChanged event. This way subscribers hear about model-backed and virtual
 * entries alike.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace IxveNor.PropertyStorage
{
  public static class PropertyFactory
  {
    #region Instance Methods
    public static void AddModelProperties(this PropertyStore propertyStore, object model, Predicate<PropertyInfo> filter = null)
    {
      foreach (var propertyInfo in model.GetType().GetProperties())
      {
        // Properties missing either a getter or a setter are skipped before the filter is
        // consulted.
        if (propertyInfo.CanRead && propertyInfo.CanWrite)
        {
          bool addProperty = filter == null || filter(propertyInfo);

          if (addProperty)
          {
            // Names are compared ignoring case, so a second property differing only in case makes
            // Add throw.
            propertyStore.Add(propertyInfo.Name, new ReflectionProperty(model, propertyInfo));
          }
        }
      }

      if (model is INotifyPropertyChanged npc)
      {
        npc.PropertyChanged += (object s, PropertyChangedEventArgs e) => propertyStore.TriggerPropertyChanged(e.PropertyName);
      }
    }

    public static IProperty AddVirtualProperty(this PropertyStore propertyStore, string name, Type type) 
    {
      var property = new VirtualProperty(name, type);

      propertyStore.Add(name, property);
      // The handler is attached only after Add succeeds, so a duplicate name leaves no
      // subscription behind.
      property.ValueChanged += (VirtualProperty p) => propertyStore.TriggerPropertyChanged(p.Name);

      return property;
    }

    #endregion Instance Methods

  }
}
