using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;

namespace IxveNor.Erp.Core.BaseEntities
{
    /// <summary>
    /// this class describes an extra field which is added to an entity at runtime
    /// </summary>
    public class ExtraField : INotifyPropertyChanged
    {
        /// <summary>
        /// Attributes added after an ExtraFieldPropertyDescriptor has been created do not reach
        /// that descriptor, which copies this list once.
        /// </summary>
        internal List<Attribute> Attributes { get; } = new List<Attribute>();

        /// <summary>
        /// creates a new extra field
        /// </summary>
        /// <param name="name"> the name of this extra field</param>
        /// <param name="type">the type of this extra field</param>
        /// <param name="databaseType">the type in the database</param>
        /// <param name="characterMaximumLength">the maximum string length in the database</param>
        public ExtraField(string name, Type type, SqlDbType databaseType, int? characterMaximumLength = null)
        {
            Name = name;
            Type = type;
            DatabaseType = databaseType;
            CharacterMaximumLength = characterMaximumLength;
        }

        public string Name { get; }

        private object _value;

        public object Value
        {
            get { return _value; }
            set
            {
                // There is no equality check, so every assignment raises PropertyChanged "Value",
                // even when the same value is set again.
                _value = value;
                OnPropertyChanged();
            }
        }

        public Type Type { get; }

        public SqlDbType DatabaseType { get; }

        public int? CharacterMaximumLength { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// adds a new attribute to the extra field entitity property
        /// </summary>
        /// <param name="attribute"></param>
        public void AddAttribute(Attribute attribute)
        {
            Attributes.Add(attribute);
        }
    }
}
