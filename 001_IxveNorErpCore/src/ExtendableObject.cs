/*
 * Adds a bag of loosely attached components, keyed by string, plus a PropertyChanged event for
 * derived classes to raise. The generic overloads use typeof(T).FullName as the key, so a
 * component must be read with the same T it was added with.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IxveNor.Erp.Core {
    public class ExtendableObject : INotifyPropertyChanged {
        private Dictionary<string, object> Components { get; } = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public void AddComponent(string key, object component) {
            // Dictionary.Add throws ArgumentException if the key is already used. Call
            // RemoveComponent first to replace a component.
            Components.Add(key, component);
        }

        public void AddComponent<T>(T component) {
            AddComponent(typeof(T).FullName, component);
        }

        public T GetComponent<T>(string key) {
            object component;
            if (Components.TryGetValue(key, out component)) {
                // A missing key gives default(T). A stored object that is not a T throws
                // InvalidCastException.
                return (T)component;
            }

            return default(T);
        }

        public T GetComponent<T>() {
            return this.GetComponent<T>(typeof(T).FullName);
        }

        public void RemoveComponent(string key) {
            // Removing an absent key does nothing.
            Components.Remove(key);
        }

        public void RemoveComponent<T>() {
            RemoveComponent(typeof(T).FullName);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
