/*
 * Maps ApplicationKey values to and from the other identifiers the program uses for them: the
 * database type whose Mandant databases host them, the Programmklasse strings, a connection
 * program name, and the short names stored in the database. GetApplicationsForDatabaseName turns a
 * database name into a DatabaseType through DatabaseTypeExtensions and then into the keys that
 * type hosts. GetProgrammKlasse and FromProgrammKlasse are exact inverses for the keys that have a
 * class. ToDatabaseApplicationName and FromDatabaseApplicationName are inverses over every key the
 * first one accepts, so a new key must be added to both members of each pair. The Com helpers pair
 * the base keys Warenwirtschaft, Rechnungswesen and Lohn with their Com counterparts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxveNor.Abstractions
{
	public static class ApplicationKeyExtension
	{
        /// <summary>
        /// Lazy iterator: nothing runs until the result is enumerated. Only the three Mandant types
        /// yield keys; Daten, StandardJahr, LohnChJahr or any other value give an empty sequence
        /// rather than an error. Warenwirtschaft and PcKasse appear under both
        /// ArtikelmanagerMandant and StandardMandant.
        /// </summary>
        public static IEnumerable<ApplicationKey> GetApplicationForDatabaseType(DatabaseType databaseType)
        {
            switch (databaseType)
            {
                case DatabaseType.ArtikelmanagerMandant:
                    yield return ApplicationKey.Artikelmanager;
                    yield return ApplicationKey.Warenwirtschaft;
                    yield return ApplicationKey.PcKasse;
                    break;
                case DatabaseType.LohnChMandant:
                    yield return ApplicationKey.Lohn;
                    yield return ApplicationKey.ComLohn;
                    break;
                case DatabaseType.StandardMandant:
                    yield return ApplicationKey.Api;
                    yield return ApplicationKey.Bde;
                    yield return ApplicationKey.Warenwirtschaft;
                    yield return ApplicationKey.Kassenbuch;
                    yield return ApplicationKey.Mde;
                    yield return ApplicationKey.Mobile;
                    yield return ApplicationKey.PcKasse;
                    yield return ApplicationKey.Rechnungswesen;
                    yield return ApplicationKey.Shopware;
                    yield return ApplicationKey.Versand;
                    yield return ApplicationKey.Produktion;
                    yield return ApplicationKey.Shopify;
                    yield return ApplicationKey.ComWarenwirtschaft;
                    yield return ApplicationKey.ComRechnungswesen;
                    yield return ApplicationKey.Dashboard;
                    break;
            }
        }


        /// <summary>
        /// Derives the type from the name's prefix and any dash, then lists that type's keys. For
        /// example, "SL_LCH1" has no dash and starts with SL_LCH, so it is a LohnChMandant and
        /// yields Lohn and ComLohn. A Jahr name such as "SL_X-1" yields nothing. databaseName must
        /// not be null, because the name checks call StartsWith and Contains on it.
        /// </summary>
        public static IEnumerable<ApplicationKey> GetApplicationsForDatabaseName(string databaseName)
        {
            var databaseType = DatabaseTypeExtensions.GetDatabaseTypeFromDatabaseName(databaseName);
            return GetApplicationForDatabaseType(databaseType);
        }

        /// <summary>
        /// Groups keys by the Programmklasse they belong to; each Com key shares the class of its
        /// base key. Keys with no case here, such as Server, Crm, ApiBackend, ModuleService, Dms
        /// and Dashboard, throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetProgrammKlasse(this ApplicationKey application)
        {
            switch (application)
            {
                case ApplicationKey.Warenwirtschaft:
                case ApplicationKey.PcKasse:
                case ApplicationKey.Mobile:
                case ApplicationKey.Api:
                case ApplicationKey.Bde:
                case ApplicationKey.Mde:
                case ApplicationKey.Shopware:
                case ApplicationKey.Versand:
                case ApplicationKey.Produktion:
                case ApplicationKey.Shopify:
                case ApplicationKey.ComWarenwirtschaft:
                    return Programmklasse.Warenwirtschaft;

                case ApplicationKey.Rechnungswesen:
                case ApplicationKey.ComRechnungswesen:
                    return Programmklasse.Rechnungswesen;

                case ApplicationKey.Lohn:
                case ApplicationKey.ComLohn:
                    return Programmklasse.Lohn;

                case ApplicationKey.Artikelmanager:
                    return Programmklasse.Artikelmanager;

                case ApplicationKey.Kassenbuch:
                    return Programmklasse.Kasse;

                default:
                    throw new ArgumentOutOfRangeException(nameof(application), application, "No ProgrammKlasse for application.");
            }
            // Strukturdateien\Firma\CONNECT.SET
            // [Applications]
            // Warenwirtschaft =  progklasse FAKT
            // Rechnungswesen =  progklasse REWE
            // Artikelmanager =  progklasse ARTIKELMAN
        }

        /// <summary>
        /// Inverse of GetProgrammKlasse: for each class string it yields exactly the keys that
        /// GetProgrammKlasse maps to that class, e.g. "rewe" yields Rechnungswesen and then
        /// ComRechnungswesen. The comparison ignores case, and because the class strings all
        /// differ, at most one block matches. Null or unknown text yields an empty sequence.
        /// </summary>
        public static IEnumerable<ApplicationKey> FromProgrammKlasse(string programmKlasse)
		{
            if (string.Equals(programmKlasse, Programmklasse.Warenwirtschaft, StringComparison.OrdinalIgnoreCase))
			{
                yield return ApplicationKey.Warenwirtschaft;
                yield return ApplicationKey.ComWarenwirtschaft;
                yield return ApplicationKey.PcKasse;
                yield return ApplicationKey.Mobile;
                yield return ApplicationKey.Api;
                yield return ApplicationKey.Bde;
                yield return ApplicationKey.Mde;
                yield return ApplicationKey.Shopware;
                yield return ApplicationKey.Versand;
                yield return ApplicationKey.Produktion;
                yield return ApplicationKey.Shopify;
            }
			if (string.Equals(programmKlasse, Programmklasse.Rechnungswesen, StringComparison.OrdinalIgnoreCase))
			{
                yield return ApplicationKey.Rechnungswesen;
                yield return ApplicationKey.ComRechnungswesen;
            }
			if (string.Equals(programmKlasse, Programmklasse.Lohn, StringComparison.OrdinalIgnoreCase))
			{
                yield return ApplicationKey.Lohn;
                yield return ApplicationKey.ComLohn;
            }
			if (string.Equals(programmKlasse, Programmklasse.Artikelmanager, StringComparison.OrdinalIgnoreCase))
			{
				yield return ApplicationKey.Artikelmanager;
			}
			if (string.Equals(programmKlasse, Programmklasse.Kasse, StringComparison.OrdinalIgnoreCase))
			{
				yield return ApplicationKey.Kassenbuch;
			}
		}


        /// <summary>
        /// True for the Rechnungswesen, Lohn and Kassenbuch keys, including their Com variants.
        /// Every other value falls through to false.
        /// </summary>
        public static bool IsYearApplication(this ApplicationKey application)
        {
            switch (application)
            {
                case ApplicationKey.Kassenbuch:
                case ApplicationKey.Lohn:
                case ApplicationKey.ComLohn:
                case ApplicationKey.Rechnungswesen:
                case ApplicationKey.ComRechnungswesen:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The five keys IsApiBenutzer treats as API users. The check is a linear Contains over
        /// this array.
        /// </summary>
        public static readonly ApplicationKey[] ApiApplicationKeys = { ApplicationKey.Api, ApplicationKey.Mde, ApplicationKey.Bde, ApplicationKey.Shopware, ApplicationKey.Shopify };

        public static bool IsApiBenutzer(this ApplicationKey applicationKey)
        {
            return ApiApplicationKeys.Contains(applicationKey);
        }               

        /// <summary>
        /// Only Crm gets text that differs from its enum name ("CRM"). Warenwirtschaft and
        /// Rechnungswesen return the same text ToString would produce. All other keys use their
        /// enum name, and an undefined numeric value becomes its number as text.
        /// </summary>
        public static string GetProgrammnameFuerConnection(this ApplicationKey programm)
        {
            switch (programm)
            {
                case ApplicationKey.Warenwirtschaft:
                    return @"Warenwirtschaft";

                case ApplicationKey.Rechnungswesen:
                    return @"Rechnungswesen";

                case ApplicationKey.Crm:
                    return @"CRM";



                default:
                    return programm.ToString();
            }
        }

        /// <summary>
        /// Gives the short name stored in the database. It differs from the enum name only for
        /// Warenwirtschaft ("Erp"), ComWarenwirtschaft ("ComErp") and Kassenbuch ("Kassen"). Every
        /// case here has a matching branch in the FromDatabaseApplicationName expression, so a
        /// stored name reads back as the same key. Any other value throws.
        /// </summary>
        public static string ToDatabaseApplicationName(this ApplicationKey application)
        {
            switch (application)
            {
                case ApplicationKey.Server:
                    return @"Server";

                case ApplicationKey.Warenwirtschaft:
                    return @"Erp";

                case ApplicationKey.ComWarenwirtschaft:
                    return @"ComErp";

                case ApplicationKey.Rechnungswesen:
                    return @"Rechnungswesen";

                case ApplicationKey.ComRechnungswesen:
                    return @"ComRechnungswesen";

                case ApplicationKey.Lohn:
                    return @"Lohn";

                case ApplicationKey.ComLohn:
                    return @"ComLohn";

                case ApplicationKey.Artikelmanager:
                    return @"Artikelmanager";

                case ApplicationKey.PcKasse:
                    return @"PcKasse";

                case ApplicationKey.Kassenbuch:
                    return @"Kassen";

                case ApplicationKey.Mobile:
                    return @"Mobile";

                case ApplicationKey.Api:
                    return @"Api";

                case ApplicationKey.Bde:
                    return @"Bde";

                case ApplicationKey.Mde:
                    return @"Mde";

                case ApplicationKey.Shopware:
                    return @"Shopware";

                case ApplicationKey.Versand:
                    return @"Versand";

                case ApplicationKey.Produktion:
                    return @"Produktion";

                case ApplicationKey.Crm:
                    return @"Crm";

                case ApplicationKey.ApiBackend:
                    return @"ApiBackend";

                case ApplicationKey.ModuleService:
                    return @"ModuleService";

                case ApplicationKey.Shopify:
                    return @"Shopify";

                case ApplicationKey.Dms:
                    return @"Dms";

                case ApplicationKey.Dashboard:
                    return @"Dashboard";


                default:
                    throw new ArgumentOutOfRangeException(nameof(application), application, @"Applikation wird nicht unterstützt.");
            }
        }

        /// <summary>
        /// Returned as an expression tree, so a LINQ query provider can translate the chain of
        /// comparisons, or a caller can compile it as the string overload does. When compiled, the
        /// comparisons are exact and case-sensitive. A name that matches no branch, such as "erp"
        /// or "Foo", falls through to Server. Each branch reverses one case of
        /// ToDatabaseApplicationName; for example, "Kassen" gives Kassenbuch.
        /// </summary>
        public static Expression<Func<string, ApplicationKey?>> FromDatabaseApplicationName()
        {
            return applicationName =>
                    applicationName == @"Server" ? ApplicationKey.Server :
                    applicationName == @"Erp" ? ApplicationKey.Warenwirtschaft :
                    applicationName == @"ComErp" ? ApplicationKey.ComWarenwirtschaft :
                    applicationName == @"Rechnungswesen" ? ApplicationKey.Rechnungswesen :
                    applicationName == @"ComRechnungswesen" ? ApplicationKey.ComRechnungswesen :
                    applicationName == @"Kassen" ? ApplicationKey.Kassenbuch :
                    applicationName == @"Artikelmanager" ? ApplicationKey.Artikelmanager :
                    applicationName == @"PcKasse" ? ApplicationKey.PcKasse :
                    applicationName == @"Lohn" ? ApplicationKey.Lohn :
                    applicationName == @"ComLohn" ? ApplicationKey.ComLohn :
                    applicationName == @"Produktion" ? ApplicationKey.Produktion :
                    applicationName == @"Crm" ? ApplicationKey.Crm :
                    applicationName == @"Mobile" ? ApplicationKey.Mobile :
                    applicationName == @"Api" ? ApplicationKey.Api :
                    applicationName == @"Bde" ? ApplicationKey.Bde :
                    applicationName == @"Mde" ? ApplicationKey.Mde :
                    applicationName == @"Shopware" ? ApplicationKey.Shopware :
                    applicationName == @"Versand" ? ApplicationKey.Versand :
                    applicationName == @"ApiBackend" ? ApplicationKey.ApiBackend :
                    applicationName == @"ModuleService" ? ApplicationKey.ModuleService :
                    applicationName == @"Shopify" ? ApplicationKey.Shopify :
                    applicationName == @"Dms" ? ApplicationKey.Dms :
                    applicationName == @"Dashboard" ? ApplicationKey.Dashboard :
                    ApplicationKey.Server;
        }

        public static ApplicationKey FromDatabaseApplicationName(string applicationName)
        {
            // Compiles the expression tree on every call and runs it on the name. Because of the
            // expression's final branch, an unmatched name comes back as Server.
            var applicationKey = FromDatabaseApplicationName().Compile().Invoke(applicationName);
            if (!applicationKey.HasValue)
                throw new ArgumentOutOfRangeException(nameof(applicationName), applicationName, "Application nicht unterstützt");
            return applicationKey.Value;
        }

        /// <summary>
        /// Überprüft ob die angegebene ApplicationKey ein ComAPplicationKey ist
        /// </summary>
        /// <param name="applicationKey"></param>
        /// <returns></returns>
        public static bool IsComApplication(this ApplicationKey applicationKey)
        {
            // These three are exactly the keys GetComApplicationKey produces from a base key and
            // GetComBaseApplicationKey turns back into one.
            return applicationKey == ApplicationKey.ComWarenwirtschaft
                || applicationKey == ApplicationKey.ComRechnungswesen
                || applicationKey == ApplicationKey.ComLohn;
        }

        /// <summary>
        /// Gibts einen dazugehörigen ComApplicationKey zurück
        /// </summary>
        /// <param name="applicationKey"></param>
        /// <returns></returns>
        public static ApplicationKey GetComApplicationKey(this ApplicationKey applicationKey)
        {
            // Only the three base keys change. Any other key, including a Com key such as ComLohn,
            // comes back unchanged, so applying this twice gives the same result as applying it
            // once.
            switch (applicationKey)
            {
                case ApplicationKey.Warenwirtschaft:
                    return ApplicationKey.ComWarenwirtschaft;
                case ApplicationKey.Rechnungswesen:
                    return ApplicationKey.ComRechnungswesen;
                case ApplicationKey.Lohn:
                    return ApplicationKey.ComLohn;
                default:
                    return applicationKey;
            }
        }
        /// <summary>
        /// Gibt den zum ComApplicationKey gehörigen Basis-ApplicationKey zurück
        /// </summary>
        /// <param name="applicationKey"></param>
        /// <returns></returns>
        public static ApplicationKey GetComBaseApplicationKey(this ApplicationKey applicationKey)
        {
            // Reverse of GetComApplicationKey; non-Com keys are returned unchanged. For any of the
            // six paired keys k, GetComBaseApplicationKey(GetComApplicationKey(k)) is the base
            // key.
            switch (applicationKey)
            {
                case ApplicationKey.ComWarenwirtschaft:
                    return ApplicationKey.Warenwirtschaft;
                case ApplicationKey.ComRechnungswesen:
                    return ApplicationKey.Rechnungswesen;
                case ApplicationKey.ComLohn:
                    return ApplicationKey.Lohn;
                default:
                    return applicationKey;
            }
        }
    }
}
