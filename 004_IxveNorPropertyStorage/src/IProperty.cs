/*
 * Defines a named, typed value slot that is read and written as a plain object.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;


namespace IxveNor.PropertyStorage
{
  public interface IProperty
  {
    string Name { get;}

    Type Type { get;}

    object GetValue();

    void SetValue(object value);

    List<Attribute> Attributes { get; }
  }
}
