/*
 * Exercises the ERP entity base classes through Artikel and Beleg: change tracking with apply,
 * revert and saved state; the state changes driven by EntityStateChanger; attribute and runtime
 * validation reported through HasErrors, GetErrors and ErrorsChanged; extra fields exposed to
 * TypeDescriptor; the sorted ObservableList; system default values; and the choice of insert,
 * update and audit columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using IxveNor.Erp.Core;
using IxveNor.Erp.Core.BaseEntities;
using IxveNor.Erp.Core.ChangeTracking;
using IxveNor.Erp.Core.DataTypes;
using IxveNor.Erp.Core.Exceptions;
using IxveNor.Erp.Core.Validation;
using Xunit;
using static IxveNor.Erp.Core.Validation.ValueValidationAttribute;

namespace IxveNor.Tests.ErpCore
{
    public class EntityTests
    {
        [Fact]
        public void ChangeTrackingAppliesRevertsAndRestoresState()
        {
            var artikel = new Artikel { Name = "Stift" };
            IChangeTracker tracker = artikel.ChangeTracker;
            // A new entity with a value set counts as changed until ApplyChanges accepts the
            // current values as the baseline.
            Assert.True(tracker.HasChanges);
            tracker.ApplyChanges();
            Assert.False(tracker.HasChanges);

            artikel.Name = "Heft";
            Assert.True(tracker.IsPropertyChanged("Name"));
            // The old value is the one ApplyChanges accepted, Stift.
            Assert.Equal("Stift", tracker.GetOldOrDefaultValue("Name", ""));
            // GetChanges(false) yields only Name, the one property changed since the apply.
            var change = Assert.Single(tracker.GetChanges(false));
            Assert.Equal("Name", change.Name);
            Assert.Equal("Heft", change.Value);

            // The snapshot holds both values and baseline, so after RevertChanges restores Stift,
            // SetState brings back Heft together with its pending change.
            var state = tracker.GetCurrentState();
            tracker.RevertChanges();
            Assert.Equal("Stift", artikel.Name);
            Assert.False(tracker.HasChanges);
            tracker.SetState(state);
            Assert.Equal("Heft", artikel.Name);
            Assert.True(tracker.HasChanges);

            var raised = new List<string>();
            artikel.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            // While notifications are stopped, setting Menge raises nothing;
            // StartNotifications(true) then raises the held-back property name exactly once.
            tracker.StopNotifications();
            artikel.Menge = 5;
            Assert.Empty(raised);
            tracker.StartNotifications(true);
            Assert.Equal(new[] { "Menge" }, raised);
        }

        [Fact]
        public void StateLifecycleFromNewToDeleted()
        {
            var artikel = new Artikel { Name = "Stift" };
            Assert.Equal(EntityState.New, artikel.EntityState);
            // Walks New, then created, then inserted after the identity is set as an insert would,
            // giving Unchanged; an edit gives Changed, and update followed by loaded returns it to
            // Unchanged.
            EntityStateChanger.SetEntityAsCreated(artikel);
            artikel.Id = 7;
            EntityStateChanger.SetEntityAsInserted(artikel);
            Assert.Equal(EntityState.Unchanged, artikel.EntityState);
            artikel.Name = "Heft";
            Assert.Equal(EntityState.Changed, artikel.EntityState);
            EntityStateChanger.SetEntityAsUpdated(artikel);
            EntityStateChanger.SetEntityAsLoaded(artikel);
            Assert.Equal(EntityState.Unchanged, artikel.EntityState);

            // SetEntityAsDeleted requires the entity to be marked with SetEntityStateDelete first,
            // otherwise it throws with this exception type.
            var ex = Assert.Throws<BaseEntityException>(() => EntityStateChanger.SetEntityAsDeleted(artikel));
            Assert.Equal(BaseEntityException.ExceptionTypes.DeletedNotAllowedEntityIsNotMarkAsDelete, ex.ExceptionType);
            artikel.SetEntityStateDelete();
            Assert.Equal(EntityState.Delete, artikel.EntityState);
            EntityStateChanger.SetEntityAsDeleted(artikel);
            Assert.Equal(EntityState.Deleted, artikel.EntityState);
        }

        [Fact]
        public void ValidationReportsViolationsPerPropertyAndClearsThem()
        {
            var artikel = new Artikel();
            // A runtime attribute attached to Menge: the check returns an Invalid result for
            // negative values and null otherwise, and Menge = 1 later counts as no error.
            artikel.RuntimePropertyAttributes.AddAttribute(nameof(Artikel.Menge), new ValueValidationAttribute(
                v => (int)v < 0 ? new ValueValidationResult(ValueValidationResult.ResultType.Invalid, "negativ") : null,
                "Menge", "Menge darf nicht negativ sein", ValidationComplexity.Simple));
            var changed = new List<string>();
            artikel.ErrorsChanged += (s, e) => changed.Add(e.PropertyName);

            // Each assignment breaks one rule: Name is empty though required, 1234.5 has four
            // integer digits where precision 5 with scale 2 leaves three, Datei contains a NUL
            // character, and Menge is negative.
            artikel.Name = "";
            artikel.Preis = 1234.5m;
            artikel.Datei = "a\0b";
            artikel.Menge = -1;

            Assert.True(artikel.HasErrors);
            Assert.IsType<RequiredFieldValidationViolation>(artikel.GetErrors("Name").Cast<object>().Single());
            Assert.IsType<DecimalPrecisionValidationViolation>(artikel.GetErrors("Preis").Cast<object>().Single());
            Assert.IsType<FileNameValidationViolation>(artikel.GetErrors("Datei").Cast<object>().Single());
            var menge = Assert.IsType<ValueValidationViolation>(artikel.GetErrors("Menge").Cast<object>().Single());
            Assert.Equal("negativ", menge.LastValidationResult.ErrorMessage);
            // Changing Preis raised ErrorsChanged for that property.
            Assert.Contains("Preis", changed);

            // Eleven characters against a limit of 10 replace the required-field violation with a
            // single length violation.
            artikel.Name = "Elf Zeichen";
            Assert.IsType<StringLengthValidationViolation>(artikel.GetErrors("Name").Cast<object>().Single());
            artikel.Name = "Stift";
            artikel.Preis = 123.45m;
            artikel.Datei = "ok.txt";
            artikel.Menge = 1;
            // Correcting every value clears all errors, 123.45 fitting precision 5 with scale 2.
            Assert.False(artikel.HasErrors);
        }

        [Fact]
        public void HasErrorsSeesAViolationTwoDetailsDeep()
        {
            // Only the grandchild breaks the required rule, so both calls on the root must look
            // two Detail levels down.
            var enkel = new Beleg { Name = "" };
            var wurzel = new Beleg { Name = "Kopf", Detail = new Beleg { Name = "Position", Detail = enkel } };

            Assert.NotEmpty(wurzel.GetErrorsInclusiveDetails());
            Assert.True(wurzel.HasErrors);
        }

        [Fact]
        public void ExtraFieldAppearsInPropertiesAndTypeDescriptor()
        {
            var artikel = new Artikel();
            // NVarChar with length 20 becomes a StringType of length 20, and NText becomes a
            // MemoType.
            artikel.AddExtraField(new ExtraField("_Farbe", typeof(string), SqlDbType.NVarChar, 20));
            artikel.AddExtraField(new ExtraField("_Notiz", typeof(string), SqlDbType.NText));

            var farbe = artikel.GetProperty("_Farbe");
            Assert.IsType<ExtraFieldEntityProperty>(farbe);
            Assert.Equal(20, Assert.IsType<StringType>(farbe.DataType).Length);
            Assert.IsType<MemoType>(artikel.GetProperty("_Notiz").DataType);

            // TypeDescriptor lists the extra field, so setting it through the descriptor changes
            // its value and is tracked as a change.
            var descriptor = TypeDescriptor.GetProperties(artikel)["_Farbe"];
            Assert.NotNull(descriptor);
            descriptor.SetValue(artikel, "rot");
            Assert.Equal("rot", farbe.Value);
            Assert.True(artikel.ChangeTracker.IsPropertyChanged("_Farbe"));
        }

        [Fact]
        public void TypeDescriptorKeepsDeclaredPropertiesBesideExtraFields()
        {
            var artikel = new Artikel { Name = "Stift" };
            artikel.AddExtraField(new ExtraField("_Farbe", typeof(string), SqlDbType.NVarChar, 20));

            // Declared properties such as Name stay readable through TypeDescriptor beside the
            // added extra field.
            var properties = TypeDescriptor.GetProperties(artikel);

            Assert.Equal("Stift", properties["Name"].GetValue(artikel));
            Assert.NotNull(properties["_Farbe"]);
        }

        [Fact]
        public void ItemAddedThroughNonGenericListIsSortedAndRelaysItsChanges()
        {
            // The comparer orders items by Menge, so the list stays sorted by it.
            var list = new ObservableList<Artikel>(Comparer<Artikel>.Create((a, b) => a.Menge.CompareTo(b.Menge)));
            list.Add(new Artikel { Menge = 1 });
            list.Add(new Artikel { Menge = 3 });
            var actions = new List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => actions.Add(e.Action);
            var artikel = new Artikel { Menge = 2 };

            // The non-generic Add inserts Menge 2 between 1 and 3 and returns the index 1.
            Assert.Equal(1, ((IList)list).Add(artikel));
            Assert.Same(artikel, list[1]);
            Assert.Equal(NotifyCollectionChangedAction.Add, Assert.Single(actions));
            // A property change on an item is relayed as a Replace collection change.
            artikel.Name = "Heft";
            Assert.Equal(NotifyCollectionChangedAction.Replace, actions.Last());
        }

        [Fact]
        public void SystemDefaultValuesFillKeywordsAndMappedEnum()
        {
            var artikel = new Artikel();
            // The keywords resolve as follows: "Leerstring" gives the empty string, "NeueGuid()" a
            // new non-empty Guid, "heute" today's date, and "AT" is mapped through EnumMapper to
            // Oesterreich. Name has no default and stays null.
            SystemDefaultValueSetter.SetSystemDefaultValues(artikel);

            Assert.Equal(string.Empty, artikel.Bemerkung);
            Assert.NotEqual(Guid.Empty, artikel.Schluessel);
            Assert.Equal(DateTime.Today, artikel.Datum);
            Assert.Equal(Herkunft.Oesterreich, artikel.Herkunft);
            Assert.Null(artikel.Name);
        }

        [Fact]
        public void WritersSelectInsertUpdateAndAuditColumns()
        {
            var artikel = new Artikel { Id = 3, Nummer = "A1", Name = "Stift", AngelegtVon = "XY" };
            // Loading sets the baseline; Nummer and Name then change.
            EntityStateChanger.SetEntityAsLoaded(artikel);
            artikel.Nummer = "A2";
            artikel.Name = "Heft";
            var names = new[] { "Nummer", "Name", "Menge", "Summe" };

            // Insert keeps the requested names except the calculated Summe. Update keeps only
            // Name: Nummer changed but is the primary key, and Menge did not change.
            Assert.Equal(new[] { "Nummer", "Name", "Menge" }, artikel.MetaInfo.GetPropertiesForInsert(names).Select(p => p.Name));
            Assert.Equal(new[] { "Name" }, artikel.MetaInfo.GetPropertiesForUpdate(names).Select(p => p.Name));

            // Automatic mode fills AngelegtAm with a time and AngelegtVon with the given user ABC.
            // Manual mode takes the entity's own values, null and XY. Neither mode yields any
            // Bearbeitet values here.
            var automatic = new TableEntityAngelegtBearbeitetValues(AngelegtBearbeitetSetMode.Automatic, artikel, "ABC").GetAngelegtValues().ToList();
            Assert.Equal(new[] { "AngelegtAm", "AngelegtVon" }, automatic.Select(f => f.Name));
            Assert.Equal("ABC", automatic[1].Value);
            Assert.NotNull(automatic[0].Value);
            var manual = new TableEntityAngelegtBearbeitetValues(AngelegtBearbeitetSetMode.Manual, artikel, "ABC").GetAngelegtValues();
            Assert.Equal(new object[] { null, "XY" }, manual.Select(f => f.Value));
            Assert.Empty(new TableEntityAngelegtBearbeitetValues(AngelegtBearbeitetSetMode.Automatic, artikel, "ABC").GetBearbeitetValues());
        }
    }
}
