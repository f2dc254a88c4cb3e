/*
 * Checks that PropertyStore puts properties read from a model object and virtual properties
 * declared by name into one lookup. A filter passed to AddModelProperties drops members, and a
 * getter-only member is not taken. Lookups ignore letter case, setting a model property writes
 * through to the object, and every set raises the store's PropertyChanged with the declared name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IxveNor.PropertyStorage;
using Xunit;

namespace IxveNor.Tests.PropertyStorage
{
    /// <summary>
    /// Model with one notifying property, one plain property and one getter-only property, so the
    /// test can see which kinds the store accepts.
    /// </summary>
    public class Kunde : INotifyPropertyChanged
    {
        private string _name;
        public string Name
        {
            get => _name;
            set { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
        }
        public int Nummer { get; set; }
        public string NurLesen => "x";
        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class PropertyStoreTests
    {
        [Fact]
        public void ModelAndVirtualPropertiesShareOneCaseInsensitiveStore()
        {
            var kunde = new Kunde();
            var store = new PropertyStore();
            var changed = new List<string>();
            // The handler receives the property name as a string, so collecting the names in a
            // list checks both the order of raises and the spelling the store reports.
            store.PropertyChanged += changed.Add;

            // The filter keeps every property except Nummer, so Nummer must be missing afterwards.
            // NurLesen must be missing for a different reason: it has no setter.
            store.AddModelProperties(kunde, p => p.Name != nameof(Kunde.Nummer));
            store.AddVirtualProperty("Rabatt", typeof(decimal));

            store.GetProperty("name").SetValue("Muster");
            store.GetProperty("RABATT").SetValue(5m);

            Assert.Equal("Muster", kunde.Name);
            Assert.Equal(5m, store.GetProperty("rabatt").GetValue());
            // Names come back as declared ("Name", "Rabatt"), not as they were looked up ("name",
            // "RABATT").
            Assert.Equal(new[] { "Name", "Rabatt" }, changed);
            Assert.Null(store.GetProperty(nameof(Kunde.Nummer)));
            Assert.Null(store.GetProperty(nameof(Kunde.NurLesen)));
            // Only Name and Rabatt made it in, so Nummer and NurLesen left no entries behind.
            Assert.Equal(2, store.Properties.Count);
            // Because lookup ignores case, a virtual "name" collides with the model's Name and is
            // rejected.
            Assert.Throws<ArgumentException>(() => store.AddVirtualProperty("name", typeof(string)));
        }
    }
}
