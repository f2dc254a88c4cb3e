/*
 * Fluent helpers for building a StandardXml model in code. Each Add method creates the parent's
 * collection if it is missing. It then builds the item with the given name and runs the optional
 * callback on it before adding it. Every method returns the parent, not the new item, so calls
 * chain. An example is xml.AddTabelle("T", t => t.AddFeld("Id").AddIndex("PK", i =>
 * i.AddFeld("Id").SetPrimary(true))).
 */
using System;
using System.Collections.Generic;

namespace IxveNor.StandardXmlReader.Helper
{
    public static class StandardXmlCreationExtensions
    {
        public static Models.StandardXml AddTabelle(this Models.StandardXml standardXml, string tableName, Action<Models.Tabelle> tabellenCreator = null)
        {
            if (standardXml.Tabellen == null) standardXml.Tabellen = new Models.Tabellen();
            var newTable = new Models.Tabelle { Name = tableName };
            // The callback runs before the table is added, so while it configures the table, the
            // table is not yet in Tabellen.Items.
            if (tabellenCreator != null)
                tabellenCreator(newTable);
            standardXml.Tabellen.Items.Add(newTable);
            return standardXml;
        }
        public static Models.Tabelle AddIndex(this Models.Tabelle tabelle, string name, Action<Models.Index> indexCreator = null)
        {
            if (tabelle.Indizes == null) tabelle.Indizes = new Models.Indizes();
            var newIndex = new Models.Index { Name = name };
            if (indexCreator != null)
                indexCreator(newIndex);
            // Indexes go straight into Indizes, whereas tables and fields go into an Items list.
            tabelle.Indizes.Add(newIndex);
            return tabelle;
        }
        public static Models.Tabelle AddExtraFeld(this Models.Tabelle tabelle, string feldName, Action<Models.Feld> feldCreator = null)
        {
            if (tabelle.Extrafelder == null) tabelle.Extrafelder = new Models.Felder();
            // Extra fields are kept in a separate list from regular fields, but both use the Feld
            // type.
            var nextFeld = new Models.Feld { Name = feldName};
            if (feldCreator != null)
                feldCreator(nextFeld);
            tabelle.Extrafelder.Items.Add(nextFeld);
            return tabelle;
        }
        public static Models.Tabelle AddFeld(this Models.Tabelle tabelle, string feldName, Action<Models.Feld> feldCreator = null)
        {
            if (tabelle.Felder == null) tabelle.Felder = new Models.Felder();
            var nextFeld = new Models.Feld { Name = feldName };
            if (feldCreator != null)
                feldCreator(nextFeld);
            tabelle.Felder.Items.Add(nextFeld);
            return tabelle;
        }
        /// <summary>
        /// This overload only records a field name on the index. It does not check that the table
        /// has such a field, and it does not reject duplicates.
        /// </summary>
        public static Models.Index AddFeld(this Models.Index index, string name)
        {
            if (index.Feldnamen == null) index.Feldnamen = new List<string>();
            index.Feldnamen.Add(name);
            return index;
        }
        public static Models.Index SetPrimary(this Models.Index index, bool isPrimary)
        {
            index.IstPrimaerschluessel = isPrimary;
            return index;
        }

    }
}
