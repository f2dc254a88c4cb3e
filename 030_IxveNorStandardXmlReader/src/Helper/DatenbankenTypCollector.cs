/*
 * Works out which database kinds apply, from a database category and a list of programs. The
 * public method checks its inputs and handles the Daten category directly. It delegates Mandant
 * and Jahr to private collectors that add to one shared HashSet, so a kind added by several rules
 * appears only once. Each collector tests the program list with separate Any calls, enumerating it
 * anew for each check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Abstractions;
using IxveNor.StandardXmlReader.Models;

namespace IxveNor.StandardXmlReader.Helper
{
    public static class DatenbankenTypCollector
    {
        public static HashSet<DatabaseType> DatenbanktypenAusProgrammname(StandardXmlDatenbank standardXmlDatenbankTyp,
            IEnumerable<StandardXmlProgramm> programmNamen)
        {
            // The null check comes first, so a null list throws even for the Daten category, which
            // does not otherwise use the list.
            if(programmNamen == null) throw new ArgumentNullException(nameof(programmNamen));
            var dbTypen = new HashSet<DatabaseType>();

            switch (standardXmlDatenbankTyp)
            {
                case StandardXmlDatenbank.Unknown:
                    // Unknown is rejected with ArgumentNullException, unlike unlisted values,
                    // which get ArgumentOutOfRangeException.
                    throw new ArgumentNullException(nameof(standardXmlDatenbankTyp));
                case StandardXmlDatenbank.Daten:
                    dbTypen.Add(DatabaseType.Daten);
                    return dbTypen;
                case StandardXmlDatenbank.Mandant:
                    CollectMandantDatenbankTypen(dbTypen, programmNamen);
                    return dbTypen;
                case StandardXmlDatenbank.Jahr:
                    CollectJahrDatenbankTypen(dbTypen, programmNamen);
                    return dbTypen;
                default:
                    throw new ArgumentOutOfRangeException(nameof(standardXmlDatenbankTyp), standardXmlDatenbankTyp, "Ist kein gültiger Datenbankname.");
            }
        }

        private static void CollectMandantDatenbankTypen(ISet<DatabaseType> dbTypen,
            IEnumerable<StandardXmlProgramm> programmNamen)
        {
            // Example: [Fakt, Alle_Db] adds StandardMandant here and again under Alle_Db, plus the
            // other two kinds, giving three entries. An empty list gives an empty set.
            if (programmNamen.Any(x => x == StandardXmlProgramm.Fakt || x == StandardXmlProgramm.Kasse || x == StandardXmlProgramm.Rewe))
            {
                dbTypen.Add(DatabaseType.StandardMandant);
            }
            if (programmNamen.Any(x => x == StandardXmlProgramm.ArtikelMan))
            {
                dbTypen.Add(DatabaseType.ArtikelmanagerMandant);
            }

            if (programmNamen.Any(x => x == StandardXmlProgramm.LohnCh))
            {
                dbTypen.Add(DatabaseType.LohnChMandant);
            }

            if (programmNamen.Any(x => x == StandardXmlProgramm.Alle_Db))
            {
                dbTypen.Add(DatabaseType.StandardMandant);
                dbTypen.Add(DatabaseType.ArtikelmanagerMandant);
                dbTypen.Add(DatabaseType.LohnChMandant);
            }
        }

        private static void CollectJahrDatenbankTypen(ISet<DatabaseType> dbTypen,
            IEnumerable<StandardXmlProgramm> programmNamen)
        {
            // Fakt and ArtikelMan yield no Jahr kind, so for them the set stays empty unless
            // Alle_Db is also listed.
            if (programmNamen.Any(x => x == StandardXmlProgramm.Kasse || x == StandardXmlProgramm.Rewe))
            {
                dbTypen.Add(DatabaseType.StandardJahr);
            }

            if (programmNamen.Any(x => x == StandardXmlProgramm.LohnCh))
            {
                dbTypen.Add(DatabaseType.LohnChJahr);
            }

            if (programmNamen.Any(x => x == StandardXmlProgramm.Alle_Db))
            {
                dbTypen.Add(DatabaseType.StandardJahr);
                dbTypen.Add(DatabaseType.LohnChJahr);
            }
        }
    }
}
