/*
 * Holds a product's database defaults (instance, user and password), a password changed by the
 * user, the system language, and two flags.
 */
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Builder;

namespace IxveNor.Setup.Share.Models.Setup
{
    public class DatenbankEinstellungen : IDatenbankEinstellungen, IBuilderDatenbankEinstellungen
    {
        public DatenbankEinstellungen()
        {
        }
        /// <summary>
        /// Copies only the product name and the three defaults. A null source leaves them null, and
        /// the other properties keep their defaults.
        /// </summary>
        public DatenbankEinstellungen(IBuilderDatenbankEinstellungen einstellungen)  
        {
            StandardInstanzname = einstellungen?.StandardInstanzname;
            StandardBenutzername = einstellungen?.StandardBenutzername;
            StandardPasswort = einstellungen?.StandardPasswort;
            ProduktName = einstellungen?.ProduktName;
        }

        /// <summary>
        /// Argument order: product name, instance, user, password.
        /// </summary>
        public DatenbankEinstellungen(string name, string instanzname, string benutzername, string passwort)   
        {
            ProduktName = name;
            StandardInstanzname = instanzname;
            StandardBenutzername = benutzername;
            StandardPasswort = passwort;
        }

        public string ProduktName { get; set; }

        public string GeaendertesSqlPasswortVomNutzer { get; set; }

        public string StandardInstanzname { get; set; }
        public string StandardBenutzername { get; set; }
        public string StandardPasswort { get; set; }


        public string Systemsprache { get; set; }

        public bool SystemspracheFuerInstallationGeandert { get; set; }

        public bool IstBereitsInstalliert { get; set; }
    }
}
