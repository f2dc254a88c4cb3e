/*
 * Localizes UI text keys from an embedded XML language file. The static constructor picks one
 * culture code from the current UI culture and fills a table of culture, then key, then text; the
 * Uebersetzung extension looks keys up in it. Lookups never throw; when something is missing they
 * return a short diagnostic string instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;

namespace IxveNor.Setup.Engine.Helper
{
    public static class UebersetzungsHelper
    {
        /// <summary>
        /// Expects a root SprachDefinition element whose child names are text keys and whose
        /// grandchild names are culture codes. For example, a SchliessenButton element containing a
        /// de-DE element with text Schliessen gives Sprachverzeichnis["de-DE"]["SchliessenButton"]
        /// = "Schliessen".
        /// </summary>
        private static void Init()
        {
            try
            {
                var settings = new XmlReaderSettings();
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("IxveNor.Setup.Engine.SprachDatei.xml"))
                {
                    // If the resource is missing, the table stays empty and every lookup returns
                    // the Kultur: message.
                    if (stream == null) return;
                    using (var reader = XmlReader.Create(stream, settings))
                    {
                        var sprache = new XmlDocument { XmlResolver = null };
                        sprache.Load(reader);
                        var sprachUeberschriften = sprache.SelectNodes("SprachDefinition");
                        if (sprachUeberschriften is { Count: > 0 })
                        {
                            foreach (XmlNode sprachUeberschrift in sprachUeberschriften[0])
                            {
                                var key = sprachUeberschrift.Name;
                                foreach (XmlNode sprachInhalt in sprachUeberschrift.ChildNodes)
                                {
                                    var ueberschriftKulturgruppe = sprachInhalt.Name;
                                    // InnerXml keeps any markup inside the text element as it is,
                                    // not only the plain text.
                                    var innerXml = sprachInhalt.InnerXml;

                                    Dictionary<string, string> kulturDictionary;
                                    if (Sprachverzeichnis.ContainsKey(ueberschriftKulturgruppe))
                                    {
                                        kulturDictionary = Sprachverzeichnis[ueberschriftKulturgruppe];
                                    }
                                    else
                                    {
                                        kulturDictionary = new Dictionary<string, string> { };
                                        Sprachverzeichnis.Add(ueberschriftKulturgruppe, kulturDictionary);
                                    }
                                    // A key that appears twice for one culture makes Add throw;
                                    // the catch below then sets the whole table to null, so every
                                    // lookup returns Sprache fehlt.
                                    kulturDictionary.Add(key, innerXml);
                                }
                            }
                        }
                        else
                            Sprachverzeichnis = null;
                    }
                }
            }
            catch (Exception)
            {
                Sprachverzeichnis = null;
            }
        }

        static UebersetzungsHelper()
        {
            var kultur = Thread.CurrentThread.CurrentUICulture;
            
            //1. Einzelkultur
            SprachKuerzel = kultur.Name switch
            {
                var o when o?.StartsWith("en") ?? false => "en-GB",
                var o when o?.StartsWith("it") ?? false => "it-CH",
                var o when o?.StartsWith("fr") ?? false => "fr-CH",
                "de-CH" => "de-CH",
                "de-AT" => "de-AT",
                _ => "de-DE"
            };
            // The table is created before Init, because Init adds entries to the existing
            // dictionary rather than building a new one.
            Sprachverzeichnis = new Dictionary<string, Dictionary<string, string>>();
            Init();
        }

        public static string SprachKuerzel { get; set; }
        public static Dictionary<string, Dictionary<string, string>> Sprachverzeichnis { get; set; }

        /// <summary>
        /// Returns a visible placeholder instead of failing: Sprache fehlt if no table, Kultur:
        /// code if the selected culture is missing, Key: name if the key is missing.
        /// </summary>
        public static string Uebersetzung(this string key)
        {
            if (Sprachverzeichnis == null)
                return "Sprache fehlt";
            if (Sprachverzeichnis.ContainsKey(SprachKuerzel) == false)
                return $"Kultur: {SprachKuerzel}";
            var kulturVerzeichnis = Sprachverzeichnis[SprachKuerzel];
            if (kulturVerzeichnis.ContainsKey(key) == false)
                return $"Key: {key}";
            return kulturVerzeichnis[key];
        }
    }
}
