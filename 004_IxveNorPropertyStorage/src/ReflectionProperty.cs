/*
 * Wraps one property of a model object and reads and writes it through reflection. Its attributes
 * are gathered on first access and kept.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection;


namespace IxveNor.PropertyStorage
{
  public class ReflectionProperty : IProperty
  {
    #region Constructors

    public ReflectionProperty(object model, PropertyInfo propertyInfo)
    {
      Model = model;
      PropertyInfo = propertyInfo;
    }

    #endregion Constructors


    #region Instance Properties

    object Model { get; }

    PropertyInfo PropertyInfo { get; }

    public string Name => PropertyInfo.Name;

    public Type Type => PropertyInfo.PropertyType; 
    
    #endregion Instance Properties

    #region Instance Methods
    /// <summary>
    /// Each call reads the model's current value; nothing is cached here.
    /// </summary>
    public object GetValue() => PropertyInfo.GetValue(Model);

    /// <summary>
    /// Setting goes straight to the model, so any change notification comes from the model itself.
    /// </summary>
    public void SetValue(object value) => PropertyInfo.SetValue(Model, value);

    List<Attribute> _attributes;

    public List<Attribute> Attributes
    {
      get
      {
        // Filled once with inherited attributes included, then the same list is returned. Edits
        // made to it therefore persist.
        if (_attributes == null)
        {
          _attributes = new List<Attribute>();
          _attributes.AddRange(PropertyInfo.GetCustomAttributes(true).Cast<Attribute>());
        }

        return _attributes;
      }
    }

    #endregion Instance Methods
  }
}
