using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace IxveNor.Erp.Core {
    /// <summary>
    /// Read-only view of an ObservableList that still reports collection and item changes.
    /// </summary>
    public interface IReadOnlyObservableList<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged {
    }
}
