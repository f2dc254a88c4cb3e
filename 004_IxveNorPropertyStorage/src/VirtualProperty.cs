/*
 * Holds a named value in memory, with no backing object, and reports each write through
 * ValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;


namespace IxveNor.PropertyStorage
{
  public class VirtualProperty : IProperty
  {
    #region Constructors

    public VirtualProperty(string name, Type type)
    {
      Name = name;
      Type = type;
    }

    #endregion Constructors

    #region Instance Events

    public event Action<VirtualProperty> ValueChanged;

    #endregion Instance Events

    #region Instance Properties

    public string Name { get; }

    public Type Type { get; }

    object Value { get; set; }

    public List<Attribute> Attributes { get; } = new List<Attribute>();

    #endregion Instance Properties

    #region Instance Methods

    public object GetValue() => Value;

    public void SetValue(object value)
    {
      // The value is not checked against Type; any object, including null, is stored.
      Value = value;

      // Raised on every write, even when the new value equals the old one.
      ValueChanged?.Invoke(this);
    }

    #endregion Instance Methods
  }
}
