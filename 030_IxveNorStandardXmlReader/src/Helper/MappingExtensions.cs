/*
 * Turns a parsed standard XML schema into the model descriptions a code generator reads.
 * InitDatabaseSchema appends tables, blob keys, SQL scripts and field value definitions into a
 * DbSchema, and the lookups here read those collections afterwards. GetColumnInformations and
 * GetColumnInformationsMemoExtra build column lists for one table, framed by an int identity
 * column first and a byte[] TS column last. GetTableKeyInformations picks blob keys by program,
 * joins each to its table and fills one ModelTableInformation per key name. GetScriptInformations
 * flattens script trees after InitDatabaseSchema has stamped IsIntern on every script in them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IxveNor.Erp.Core.StorageInformation;
using IxveNor.StandardXmlReader.Generator;
using IxveNor.StandardXmlReader.Models;

namespace IxveNor.StandardXmlReader.Helper
{
    public static class MappingExtensions
    {
        /// <summary>
        /// Keys DE, RE and IR are matched in any case and take the options of their partner key KU,
        /// LI or IN, or null when the partner is absent. Every other key returns its own
        /// OptionenSQL, so "de" finds the KU key's options but "ku" returns the KU key's own.
        /// </summary>
        public static OptionenSql GetOptionsFromBlobkey(this IEnumerable<Blobkey> blobkeys, Blobkey blobkey)
        {
            switch (blobkey.Name.ToUpper())
            {
                case "DE":
                    // The partner is looked up by an exact, case-sensitive name, unlike the
                    // ToUpper switch above. A partner stored as "ku" is not found, and null comes
                    // back rather than the DE key's own options.
                    Blobkey de_to_ku = blobkeys.FirstOrDefault(x => string.Equals(x.Name, "KU"));
                    if (de_to_ku is null)
                    {
                        return null;
                    }

                    return de_to_ku.OptionenSQL;
                case "RE":
                    Blobkey re_to_li = blobkeys.FirstOrDefault(x => string.Equals(x.Name, "LI"));
                    if (re_to_li is null)
                    {
                        return null;
                    }

                    return re_to_li.OptionenSQL;
                case "IR":
                    Blobkey ir_to_in = blobkeys.FirstOrDefault(x => string.Equals(x.Name, "IN"));
                    if (ir_to_in is null)
                    {
                        return null;
                    }

                    return ir_to_in.OptionenSQL;
                default:
                    break;
            }

            return blobkey.OptionenSQL;
        }

        /// <summary>
        /// Derives the identity column name, matching the table name in any case: "Debitoren" gives
        /// "KUNDEN_ID", while "Artikel" falls to the default and gives "Artikel_ID" with its casing
        /// kept. A null name throws NullReferenceException at ToUpper.
        /// </summary>
        public static string GetUnderlineIdFieldName(this string tableName)
        {
            switch (tableName.ToUpper())
            {
                case "DEBITOREN":
                    return "KUNDEN_ID";
                case "KREDITOREN":
                    return "LIEFER_ID";
                case "WAWIINTERESS":
                    return "INTERESS_ID";
                default:
                    return tableName + "_ID";
            }
        }

        /// <summary>
        /// Returns null when no index is named PRIMARY in any casing; callers must handle that.
        /// </summary>
        public static Index GetPrimaryIndex(this Tabelle tabelle)
        {
            return tabelle.Indizes.FirstOrDefault(index => string.Equals(index.Name, @"PRIMARY", StringComparison.OrdinalIgnoreCase));
        }

        public static List<ModelColumnInformation> GetColumnInformationsMemoExtra(this DbSchema dbSchema, string tableName)
        {
            return GetColumnInformationsMemoExtra(dbSchema.Tabellen, tableName);
        }

        /// <summary>
        /// Builds the column list for a table's memo extra table: the identity, then the base
        /// table's primary key columns, then TS. An unknown table name (matched ignoring case)
        /// gives an empty list.
        /// </summary>
        public static List<ModelColumnInformation> GetColumnInformationsMemoExtra(this IEnumerable<TabelleMitInfo> tabellen, string tableName)
        {
            TabelleMitInfo foundTabelle = tabellen.FirstOrDefault(x => x.Tabelle.Name.Equals(tableName, StringComparison.OrdinalIgnoreCase));

            ////Ohne Erweiterungstabelle wird auch keine Spalte erzeugt
            List<ModelColumnInformation> columnInformations = new List<ModelColumnInformation>();
            if (foundTabelle != null)
            {
                // The identity is named from the extra table's name through
                // GetUnderlineIdFieldName, not from the base table's name.
                columnInformations.Add(GetIdentityColumnInformation(foundTabelle.Tabelle.GetMemoExtraTableName()));

                ////Primary Schlüssel Spalten müssen mehrmals angezeigt werden
                var primaryIndex = GetPrimaryIndex(foundTabelle.Tabelle);
                // A table without a PRIMARY index yields no key columns here.
                foreach (string feldname in primaryIndex?.Feldnamen ?? Enumerable.Empty<string>())
                {
                    // First throws InvalidOperationException if the primary index names a field
                    // that is missing from Felder. CreateDataInformation instead falls back to int
                    // for that case.
                    Feld foundFeld = foundTabelle.Tabelle.Felder.Items.First(x => string.Equals(x.Name, feldname, StringComparison.OrdinalIgnoreCase));
                    var information = new ModelColumnInformation
                    {
                        Name = foundFeld.Name,
                        Type = foundFeld.Datentyp.ConvertFeldDatenTypToType(),
                        FeldDatenTyp = foundFeld.Datentyp.AdjustToFeldDatenTyp(),
                        MaximumLength = foundFeld.Laenge,
                        IsPrimary = true
                    };

                    columnInformations.Add(information);
                }

                columnInformations.Add(GetTimestampColumnInformation());
            }

            return columnInformations;
        }

        public static List<ModelColumnInformation> GetColumnInformations(this DbSchema dbSchema, string tableName)
        {
            return GetColumnInformations(dbSchema.Tabellen, dbSchema.Blobkeys.Select(x => x.Blobkey), dbSchema.Enums, tableName);
        }

        /// <summary>
        /// Returns the identity column, then one entry per field in the order of Felder, then TS.
        /// The list is empty when no table matches tableName ignoring case.
        /// </summary>
        public static List<ModelColumnInformation> GetColumnInformations(this IEnumerable<TabelleMitInfo> tabellen, IEnumerable<Blobkey> blobkeys, IEnumerable<FeldwerteMitInfo> feldwerte, string tableName)
        {
            TabelleMitInfo tabelle = tabellen.FirstOrDefault(x => x.Tabelle.Name.Equals(tableName, StringComparison.OrdinalIgnoreCase));

            List<ModelColumnInformation> columnInformations = new List<ModelColumnInformation>();
            if (tabelle != null)
            {
                columnInformations.Add(GetIdentityColumnInformation(tabelle.Tabelle.Name));

                // Table-wide options come from the first blob key whose Tabelle names this table,
                // ignoring case; further keys on the same table are not consulted.
                OptionenSql tableOptions = blobkeys.FirstOrDefault(x => string.Equals(x.Tabelle, tabelle.Tabelle.Name, StringComparison.OrdinalIgnoreCase))?.OptionenSQL;

                // This Info lookup compares names case-sensitively, while the table lookup above
                // ignores case. So "artikel" finds a table named "ARTIKEL" but no info named
                // "ARTIKEL", and additionalInfo stays null.
                var additionalInfo = tabellen.Where(x => x.Info != null).FirstOrDefault(x => object.Equals(x.Info.Name, tableName))?.Info;

                foreach (Feld feld in tabelle.Tabelle.Felder.Items)
                {
                    // The adjusted type drives Type, FeldDatenTyp and DatabaseType alike, so a
                    // DateVeraltet field is described as a Date.
                    StandardXmlDatenTyp datenTyp = feld.Datentyp.AdjustToFeldDatenTyp();
                    var information = new ModelColumnInformation
                    {
                        Name = feld.Name,
                        FeldDatenTyp = datenTyp,
                        Type = datenTyp.ConvertFeldDatenTypToType(),
                        DatabaseType = datenTyp.ConvertFeldDatenTypToSqlDbType(),
                        MaximumLength = feld.Laenge,
                        NumberOfDigits = feld.Nachkomma,
                        SystemDefaultValue = EscapeSystemDefaultValue(feld.Vorgabewert),
                        IsNullAllowed = feld.NullErlaubt,
                        Collation = feld.Collation,
                        IsComputed = !string.IsNullOrWhiteSpace(feld.BerechnetSQL),
                        IsTapiType = string.Equals(feld.Inspiz?.Typ, "tapi", StringComparison.OrdinalIgnoreCase)
                    };
                    if (feld.BeschreibungHandbuch != null)
                    {
                        information.BeschreibungHandbuch.AddRange(feld.BeschreibungHandbuch.Select(b => b.Text));
                    }

                    if (tableOptions != null)
                    {
                        // KeyAuto is only copied onto fields listed as key fields; all other
                        // columns keep the default. A missing Key or KeyFeldnamen counts as not
                        // listed.
                        if (tableOptions.Key?.KeyFeldnamen?.Contains(feld.Name) == true)
                        {
                            information.IsKeyAuto = tableOptions.KeyAuto;
                        }
                    }

                    var primaryIndex = GetPrimaryIndex(tabelle.Tabelle);
                    // IsUniquePrimary needs both membership in the PRIMARY index and IstEindeutig
                    // on it. Without a PRIMARY index, both flags are false.
                    information.IsPrimary = primaryIndex?.Feldnamen.Contains(feld.Name) ?? false;
                    information.IsUniquePrimary = information.IsPrimary && (primaryIndex?.IstEindeutig ?? false);

                    AddAdditionalInfo(feldwerte, additionalInfo, feld, information);

                    columnInformations.Add(information);
                }

                columnInformations.Add(GetTimestampColumnInformation());
            }

            return columnInformations;
        }

        /// <summary>
        /// Copies the API name, the internal descriptions and the matching value definition from
        /// the info file onto the column. The field is matched by exact, case-sensitive name; with
        /// no info or no matching field, the column is left unchanged.
        /// </summary>
        private static void AddAdditionalInfo(IEnumerable<FeldwerteMitInfo> enums, StandardInfoTabelle additionalInfo, Feld feld, ModelColumnInformation columnInformation)
        {
            if (additionalInfo == null)
            {
                return;
            }

            StandardInfoFeld feldInfo = additionalInfo?.Felder?.FirstOrDefault(x => object.Equals(x.Name, feld.Name));
            if (feldInfo == null)
            {
                return;
            }

            columnInformation.ApiName = feldInfo.ApiName;
            if (feldInfo.BeschreibungIntern != null)
            {
                foreach (var beschreibung in feldInfo.BeschreibungIntern)
                {
                    columnInformation.BeschreibungIntern.Add(beschreibung.Text);
                }
            }

            if (!string.IsNullOrEmpty(feldInfo.Feldwerte))
            {
                // A value definition is linked only when its OrmName equals Feldwerte exactly; an
                // unknown name leaves Feldwerte unset without error.
                FeldwerteMitInfo foundEnum = enums.FirstOrDefault(@enum => @enum.OrmName == feldInfo.Feldwerte);
                if (foundEnum != null)
                {
                    columnInformation.Feldwerte = foundEnum;
                }
            }
        }

        /// <summary>
        /// The identity column is always int with FeldDatenTyp Integer and no length. It is placed
        /// at index 0 of every column list built here.
        /// </summary>
        private static ModelColumnInformation GetIdentityColumnInformation(this string tableName)
        {
            var identityColumnInformation = new ModelColumnInformation();
            identityColumnInformation.IsIdentity = true;
            identityColumnInformation.Name = GetUnderlineIdFieldName(tableName);
            identityColumnInformation.Type = typeof(int);
            identityColumnInformation.FeldDatenTyp = StandardXmlDatenTyp.Integer;
            return identityColumnInformation;
        }

        /// <summary>
        /// The TS column gets Type byte[] and IsTimeStamp, but no FeldDatenTyp or DatabaseType is
        /// set.
        /// </summary>
        private static ModelColumnInformation GetTimestampColumnInformation()
        {
            var timestampColumnInformation = new ModelColumnInformation();
            timestampColumnInformation.IsTimeStamp = true;
            timestampColumnInformation.Name = @"TS";
            timestampColumnInformation.Type = typeof(byte[]);
            return timestampColumnInformation;
        }

        private static StandardXmlDatenTyp AdjustToFeldDatenTyp(this StandardXmlDatenTyp feldDatentyp)
        {
            // Only DateVeraltet is remapped; every other value passes through unchanged.
            if (feldDatentyp == StandardXmlDatenTyp.DateVeraltet)
            {
                feldDatentyp = StandardXmlDatenTyp.Date;
            }

            return feldDatentyp;
        }

        /// <summary>
        /// Fügt den \ vor den jeweiligen " im System-Vorgabewert hinzu und entfernt \n und \r, damit der T4-Generator den gewünschten SystemDefaultValue erzeugt.
        /// </summary>
        private static string EscapeSystemDefaultValue(string vorgabewert)
        {
            // Null, empty or whitespace-only defaults are returned as they are.
            if (string.IsNullOrWhiteSpace(vorgabewert))
            {
                return vorgabewert;
            }

            // Example: the default say "hi" followed by CR LF becomes say \"hi\" with the line
            // breaks removed.
            return vorgabewert.Replace("\"", "\\\"").Replace("\n", "").Replace("\r", "");
        }

        /// <summary>
        /// Flattens script trees depth-first in pre-order, so each script comes right before its
        /// dependents. A script listed as a dependent of two parents appears twice.
        /// </summary>
        public static IList<ModelScriptInformation> GetScriptInformations(this IEnumerable<SqlSkript> skripte)
        {
            List<ModelScriptInformation> scriptInformations = new List<ModelScriptInformation>();
            foreach (var skript in skripte)
            {
                AddScriptToModel(scriptInformations, skript);
            }

            return scriptInformations;
        }

        private static void AddScriptToModel(IList<ModelScriptInformation> scriptInformations, SqlSkript skript)
        {
            // A SkriptTyp value not defined in ScriptTypes becomes Undefiniert instead of an
            // out-of-range enum value.
            var scriptInformation = new ModelScriptInformation
            {
                ScriptName = skript.Name,
                IsIntern = skript.IsIntern,
                ScriptType = Enum.IsDefined(typeof(ModelScriptInformation.ScriptTypes), skript.SkriptTyp) ? (ModelScriptInformation.ScriptTypes)skript.SkriptTyp : ModelScriptInformation.ScriptTypes.Undefiniert
            };

            scriptInformations.Add(scriptInformation);

            skript.AbhaengigeSkripte.Items.ForEach(s =>
            {
                AddScriptToModel(scriptInformations, s);
            });
        }

        /// <summary>
        /// Selects the blob keys for the requested programs, joins each to its table and builds one
        /// ModelTableInformation per key name. The result holds at most one entry per name,
        /// ignoring case.
        /// </summary>
        public static ModelTableInformation[] GetTableKeyInformations(IEnumerable<TabelleMitInfo> tabellen, IEnumerable<BlobkeyMitInfo> blobkeys, params StandardXmlProgramm[] programmKlassen)
        {
            var tableKeys = new TableKeyInformations();
            // Keys stored per user database are dropped here, as are keys whose ProgrammEnums fail
            // IsOneOf against programmKlassen.
            var tableKeysForAssembly = GetTableKeysByProgrammKlasse(blobkeys, programmKlassen);

            foreach (var tableKey in tableKeysForAssembly)
            {
                // Tables are matched by exact, case-sensitive name; for a view, UniqueTable is
                // also accepted. A key with no matching table is skipped without error.
                var tabelle = tabellen.FirstOrDefault(x => x.Tabelle.Name == tableKey.Blobkey.Tabelle || (tableKey.Blobkey.IsView && x.Tabelle.Name == tableKey.Blobkey.UniqueTable));
                if (tabelle != null)
                {
                    // Flags such as ListForm or KeyAuto come from the partner key for DE, RE and
                    // IR. KeyFieldName and KeyDisplayFieldName below read the key's own
                    // OptionenSQL instead.
                    var optionen = GetOptionsFromBlobkey(blobkeys.Select(x => x.Blobkey), tableKey.Blobkey);
                    var tableInformation = new ModelTableInformation()
                    {
                        DataBase = tableKey.Blobkey.Datenbank,
                        TableKey = tableKey.Blobkey.Name,
                        TableName = tableKey.Blobkey.Tabelle
                    };

                    // A view can name its own id field; otherwise the id is named as in
                    // GetUnderlineIdFieldName.
                    tableInformation.TableIdFieldname = string.IsNullOrEmpty(tableKey.Blobkey.ViewIdFeld)
                        ? tableKey.Blobkey.Tabelle.GetUnderlineIdFieldName()
                        : tableKey.Blobkey.ViewIdFeld;

                    tableInformation.IsIntern = tableKey.IsIntern;
                    tableInformation.Description = tableKey.Blobkey.Beschreibung;
                    tableInformation.TableDescription = tabelle.Tabelle.Beschreibung;
                    // Only a single-field key yields a key field name; ["A","B"] gives null, and
                    // so does a missing Key, since null == 1 is false. KeyDisplayFieldName follows
                    // the same single-field rule.
                    tableInformation.KeyFieldName = tableKey.Blobkey.OptionenSQL?.Key?.KeyFeldnamen.Count == 1 ? tableKey.Blobkey.OptionenSQL?.Key?.KeyFeldnamen.First() : null;
                    tableInformation.KeyDisplayFieldName = tableKey.Blobkey.OptionenSQL?.Key?.KeyFeldnamen.Count == 1 ? tableKey.Blobkey.OptionenSQL?.KeyLookup?.Feldname : null;
                    tableInformation.IsListForm = optionen?.ListForm ?? false;
                    tableInformation.IsView = tableKey.Blobkey.IsView;
                    tableInformation.IsKeySave = optionen?.KeySave ?? false;
                    tableInformation.IsKeyAuto = optionen?.KeyAuto ?? false;
                    tableInformation.HasNotizen = optionen?.Notizen ?? false;
                    tableInformation.IsArchiv = optionen?.Archiv ?? false;
                    tableInformation.WithJahreswechselUebernahme = optionen?.JahreswechselUebernahme ?? false;
                    tableInformation.HasExtrafields = optionen?.Extrafelder ?? false;
                    tableInformation.HasMemoExtrafields = optionen?.MemoExtrafelder ?? false;
                    tableInformation.HasBerechneteSpalten = optionen?.BerechneteSpalten ?? false;
                    tableInformation.HasPermanentFilter = optionen?.PermanentFilter ?? false;
                    // Empty when all table fields are UserDefLocked; otherwise the key name, with
                    // DE, RE and IR mapped to their partners.
                    tableInformation.NutzerVorgabenKuerzel = GetNutzerVorgabenKuerzel(tableKey.Blobkey.Name, tabelle.Tabelle.Felder);
                    tableInformation.Programme = GetProgramme(tableKey.Blobkey.ProgrammEnums);
                    if (tableKey.Info != null)
                    {
                        tableInformation.ApiEntityBezeichnung = tableKey.Info.ApiBezeichnung;
                        tableInformation.OrmBezeichnung = tableKey.Info.Bezeichnung;
                        tableInformation.OrmGuidTabelle = tableKey.Info.OrmGuidTabelle;
                        tableInformation.OrmGuidZeile = tableKey.Info.OrmGuidZeile;
                        tableInformation.OrmGuidZeileLesend = tableKey.Info.OrmGuidZeileLesend;
                    }

                    // CreateDataInformation is evaluated lazily, and AddRange runs it here.
                    tableInformation.PrimaryIndexFields.AddRange(CreateDataInformation(tabelle));
                    if (tableKey.Blobkey.OptionenSQL?.Filter != null)
                    {
                        // A filter that names a field absent from the table throws
                        // KeyNotFoundException and aborts the whole call.
                        tableInformation.FilterFields.AddRange(tableKey.Blobkey.OptionenSQL.Filter.Select(x => CreateDataField(tabelle, x)));
                    }

                    // Suggestion fields are listed in ascending Index order, not in their stored
                    // order.
                    tableInformation.VorschlagsFelder.AddRange(tableKey.Blobkey.VorschlagslisteFeld.OrderBy(x => x.Index).Select(x => x.Name));

                    // Assigning by name means a later key whose name equals an earlier one,
                    // ignoring case, replaces it.
                    tableKeys[tableKey.Blobkey.Name] = tableInformation;
                }
            }

            return tableKeys.Values.ToArray();
        }

        private static IEnumerable<BlobkeyMitInfo> GetTableKeysByProgrammKlasse(IEnumerable<BlobkeyMitInfo> blobkeys, params StandardXmlProgramm[] programmKlassen)
        {
            return blobkeys.Where(x => x.Blobkey.Datenbank != StandardXmlDatenbank.PerBenutzerDb)
                           .Where(x => x.Blobkey.ProgrammEnums.IsOneOf(programmKlassen));
        }

        /// <summary>
        /// Without a PRIMARY index, a single int id is returned, named as in
        /// GetUnderlineIdFieldName. Otherwise there is one entry per index field, typed from its
        /// Feld, or int when the field name is not found in Felder.
        /// </summary>
        private static IEnumerable<ModelTableInformation.DataInformation> CreateDataInformation(TabelleMitInfo tabelle)
        {
            Index primaryIndex = tabelle.Tabelle.GetPrimaryIndex();
            if (primaryIndex == null)
            {
                var primaryIdDescription = new ModelTableInformation.DataInformation(typeof(int), tabelle.Tabelle.Name.GetUnderlineIdFieldName());
                return Enumerable.Repeat(primaryIdDescription, 1);
            }

            return primaryIndex.Feldnamen.Select(feldName =>
            {
                Feld primaryFeld = tabelle.Tabelle.Felder.Items.FirstOrDefault(x => x.Name == feldName);
                return primaryFeld == null
                             ? new ModelTableInformation.DataInformation(typeof(int), feldName)
                             : new ModelTableInformation.DataInformation(primaryFeld.Datentyp.ConvertFeldDatenTypToType(), primaryFeld.Name);
            });
        }

        private static ModelTableInformation.DataField CreateDataField(TabelleMitInfo tabelle, FeldWertPaar feldWertPaar)
        {
            // The filter field name must match the table field's name exactly, including case.
            Feld foundFeld = tabelle.Tabelle.Felder.Items.FirstOrDefault(f => f.Name.Equals(feldWertPaar.Feldname));
            if (foundFeld == null)
            {
                throw new KeyNotFoundException(@"Der Feldname '" + feldWertPaar.Feldname + @"' ist nicht in der Tabelle '" + tabelle.Tabelle.Name + @"' enthalten");
            }

            Type type = foundFeld.Datentyp.ConvertFeldDatenTypToType();
            // A blank value becomes DBNull.Value; any other value is kept as the raw string, not
            // converted to the field's type.
            object value = !string.IsNullOrWhiteSpace(feldWertPaar.Wert) ? feldWertPaar.Wert : DBNull.Value;
            return new ModelTableInformation.DataField(type, feldWertPaar.Feldname, value);
        }

        private static TableInformationPrograms GetProgramme(IEnumerable<StandardXmlProgramm> programmnamen)
        {
            // Flags are combined, so a key listed for several programs carries all of them; an
            // empty list gives no flag (0).
            TableInformationPrograms programme = default(TableInformationPrograms);
            // Program values other than the seven checked below add no flag.
            foreach (StandardXmlProgramm programmname in programmnamen)
            {
                if (programmname == StandardXmlProgramm.Alle_Db)
                {
                    programme |= TableInformationPrograms.All;
                }

                if (programmname == StandardXmlProgramm.ArtikelMan)
                {
                    programme |= TableInformationPrograms.Artikelmanager;
                }

                if (programmname == StandardXmlProgramm.Fakt)
                {
                    programme |= TableInformationPrograms.Fakt;
                }

                if (programmname == StandardXmlProgramm.Kasse)
                {
                    programme |= TableInformationPrograms.Kasse;
                }

                if (programmname == StandardXmlProgramm.LohnCh)
                {
                    programme |= TableInformationPrograms.LohnCh;
                }

                if (programmname == StandardXmlProgramm.Rewe)
                {
                    programme |= TableInformationPrograms.Rewe;
                }

                if (programmname == StandardXmlProgramm.Standard)
                {
                    programme |= TableInformationPrograms.Standard;
                }
            }

            return programme;
        }

        /// <summary>
        /// An empty field list also counts as all locked, because All is true on an empty sequence.
        /// The switch below is case-sensitive, so "de" is returned as "de" rather than "KU".
        /// </summary>
        private static string GetNutzerVorgabenKuerzel(string tabellenKuerzel, Felder tabelleFelder)
        {
            if (tabelleFelder.Items.All(x => x.UserDefLocked))
            {
                return string.Empty;
            }

            switch (tabellenKuerzel)
            {
                case "DE":
                    return "KU";
                case "RE":
                    return "LI";
                case "IR":
                    return "IN";
            }

            return tabellenKuerzel;
        }

        /// <summary>
        /// Appends to the schema's collections without clearing them, so loading a standard and an
        /// intern file into one schema accumulates both. Name clashes can be found with
        /// DuplicateBlobkeys. This overload sets no Info and adds no field value definitions.
        /// </summary>
        public static void InitDatabaseSchema(this DbSchema databaseSchema, StandardXml standardXml, bool isIntern)
        {
            foreach (var tabelle in standardXml.Tabellen.Items)
            {
                databaseSchema.Tabellen.Add(new TabelleMitInfo
                {
                    Tabelle = tabelle,
                    IsIntern = isIntern
                });
            }

            foreach (var blobkey in standardXml.Blobkeys.Items)
            {
                databaseSchema.Blobkeys.Add(new BlobkeyMitInfo
                {
                    Blobkey = blobkey,
                    IsIntern = isIntern
                });
            }

            foreach (var skript in standardXml.SqlSkripte.Items)
            {
                // Mutates the passed script objects, their whole dependent tree included, so
                // GetScriptInformations later reports the IsIntern of the last load that touched
                // them.
                SetInternPropertyInSkript(skript, isIntern);
                databaseSchema.SqlSkripte.Add(skript);
            }
        }

        /// <summary>
        /// Like the overload above, but attaches info-file entries to tables and blob keys by name,
        /// ignoring case. It also adds the field value definitions. A null info file, or a missing
        /// entry, leaves Info null.
        /// </summary>
        public static void InitDatabaseSchema(this DbSchema databaseSchema, StandardXml standardXml, StandardInfoXml standardInfoXml, bool isIntern)
        {
            foreach (var tabelle in standardXml.Tabellen.Items)
            {
                var info = standardInfoXml?.Tabellen?.FirstOrDefault(x => string.Equals(x.Name, tabelle.Name, StringComparison.OrdinalIgnoreCase));
                databaseSchema.Tabellen.Add(new TabelleMitInfo
                {
                    Tabelle = tabelle,
                    Info = info,
                    IsIntern = isIntern
                });
            }

            foreach (var blobkey in standardXml.Blobkeys.Items)
            {
                var info = standardInfoXml?.Blobkeys?.FirstOrDefault(x => string.Equals(x.Name, blobkey.Name, StringComparison.OrdinalIgnoreCase));
                databaseSchema.Blobkeys.Add(new BlobkeyMitInfo
                {
                    Blobkey = blobkey,
                    Info = info,
                    IsIntern = isIntern
                });
            }

            foreach (var skript in standardXml.SqlSkripte.Items)
            {
                SetInternPropertyInSkript(skript, isIntern);
                databaseSchema.SqlSkripte.Add(skript);
            }

            // Field value definitions come only from the info file; with no info file, Enums gains
            // nothing.
            if (standardInfoXml?.Feldwertedefinitionen != null)
            {
                foreach (var feldwertedefinition in standardInfoXml.Feldwertedefinitionen)
                {
                    databaseSchema.Enums.Add(new FeldwerteMitInfo
                    {
                        OrmName = feldwertedefinition.Feldwertname,
                        ApiName = feldwertedefinition.ApiFeldwertname,
                        IsFlags = feldwertedefinition.FeldwertIstFlags,
                        Values = feldwertedefinition.Feldwerte,
                        IsIntern = isIntern
                    });
                }
            }
        }

        public static IEnumerable<IGrouping<string, BlobkeyMitInfo>> DuplicateBlobkeys(this DbSchema dbSchema)
        {
            // Groups by exact, case-sensitive name, so "Ab" and "AB" are not reported, even though
            // TableKeyInformations treats them as one key. The query is lazy and reflects the
            // schema at the time it is enumerated.
            IEnumerable<IGrouping<string, BlobkeyMitInfo>> duplicateKeys = dbSchema.Blobkeys.GroupBy(b => b.Blobkey.Name).Where(g => g.Count() > 1);
            return duplicateKeys;
        }

        private static void SetInternPropertyInSkript(SqlSkript skript, bool isIntern)
        {
            skript.IsIntern = isIntern;
            skript.AbhaengigeSkripte.Items.ForEach(s =>
            {
                SetInternPropertyInSkript(s, isIntern);
            });
        }

        /// <summary>
        /// Keys table information by blob key name ignoring case, so names differing only in case
        /// share one entry.
        /// </summary>
        private sealed class TableKeyInformations : Dictionary<string, ModelTableInformation>
        {
            public TableKeyInformations()
                : base(StringComparer.OrdinalIgnoreCase)
            {
            }
        }
    }
}
