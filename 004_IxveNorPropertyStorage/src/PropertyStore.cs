/*
 * Keeps properties keyed by name, ignoring case, and raises one event carrying the name whenever
 * any property reports a change.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;


namespace IxveNor.PropertyStorage
{
  public class PropertyStore
  {
    #region Instance Properties

    public IReadOnlyCollection<IProperty> Properties => Items.Values;

    Dictionary<string, IProperty> Items { get; } = new Dictionary<string, IProperty>(StringComparer.OrdinalIgnoreCase);

    #endregion Instance Properties

    #region Instance Methods
    public void Add(string propertyName, IProperty property)
    {
      // Dictionary.Add throws ArgumentException on a name already present, for example "Age" after
      // "age".
      Items.Add(propertyName, property);
    }

    /// <summary>
    /// An unknown name yields null rather than an exception.
    /// </summary>
    public IProperty GetProperty(string propertyName) => (Items.TryGetValue(propertyName, out IProperty property)) ? property : null;

    /// <summary>
    /// Virtual so a subclass can change how notifications are raised.
    /// </summary>
    public virtual void TriggerPropertyChanged(string propertyName) => PropertyChanged?.Invoke(propertyName);

    public event Action<string> PropertyChanged;

    #endregion Instance Methods
  }
}
