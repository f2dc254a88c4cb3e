/*
 * Chooses the display culture for an engine from a given culture, and loads translation texts from
 * an XML stream into UebersetzungsHelper.Sprachverzeichnis. The table is keyed first by text key
 * and then by language, so one lookup by key yields all translations of that text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Models;

namespace IxveNor.Setup.Ui.Helper
{
	public static class SprachenHelper
	{
		public static void Spracherkennung(this EngineBase engine, CultureInfo aktuelleCultureInfo)
		{
			if (aktuelleCultureInfo == null)
			{
				engine.AnzeigeKultur = new CultureInfo("de-DE"); // Fallback, falls die aktuelle Kultur nicht ermittelt werden kann
			}
			else
			{
				// Only the language prefix counts. For instance, en-US becomes en-GB, while de-AT
				// has no branch of its own and gets StandardKultur.
				if (aktuelleCultureInfo.Name?.StartsWith("en") == true)
				{
					// UK-Englisch
					engine.AnzeigeKultur = new CultureInfo("en-GB");
				}
				else if (aktuelleCultureInfo.Name?.StartsWith("it") == true)
				{
					// Italienisch(Schweiz)
					engine.AnzeigeKultur = new CultureInfo("it-CH");
				}
				else if (aktuelleCultureInfo.Name?.StartsWith("fr") == true)
				{
					// Französisch (Schweiz)
					engine.AnzeigeKultur = new CultureInfo("fr-CH");
				}
				else
				{
					// Im Zweifelsfall die Standardkultur
					engine.AnzeigeKultur = engine.StandardKultur;
				}
			}
		}

		/// <summary>
		///     Diese Methode liest das Sprachverzeichnis aus einer XMl-Datei (SpracheSprachschlüssel.xml)
		///     in ein Dictionary
		/// </summary>
		/// <param name="sprachDateiXmlStream"></param>
		public static void HoleSprachVerzeichnis(Stream sprachDateiXmlStream)
		{
			Dictionary<string, Dictionary<string, string>> sprachVerzeichnis
				= new Dictionary<string, Dictionary<string, string>>();

			try
			{
				XmlReaderSettings settings = new XmlReaderSettings();

				using (Stream sprachdefinitionStream = sprachDateiXmlStream)
				{
					// A null stream ends the method here, before the final assignment, so any
					// earlier Sprachverzeichnis stays in place.
					if (sprachdefinitionStream == null)
					{
						return;
					}

					using (XmlReader reader = XmlReader.Create(sprachdefinitionStream, settings))
					{
						XmlDocument document = new XmlDocument();

						document.XmlResolver = null;
						document.Load(reader);

						// The query matches only a root element named SprachDefinition; any other
						// root leaves the table null.
						XmlNodeList k = document.SelectNodes("SprachDefinition");

						if (k != null && k.Count > 0)
						{
							// Alle Knoten durchlaufen
							foreach (XmlNode item in k[0])
							{
								// Die Sprache der Einstellung wird der Knotenname
								string sprache = item.Name;

								// Die Unterknoten
								foreach (XmlNode childNode in item.ChildNodes)
								{
									// Example: a de element and an en element, each holding a
									// child named Weiter with the texts Weiter and Next, yield
									// table["Weiter"]["de"] = "Weiter" and table["Weiter"]["en"] =
									// "Next". InnerXml keeps any markup inside a text.
									string schlüssel = childNode.Name;
									string inhalt = childNode.InnerXml;

									Dictionary<string, string> sprachteil;
									if (sprachVerzeichnis.ContainsKey(schlüssel))
									{
										sprachteil = sprachVerzeichnis[schlüssel];
									}
									else
									{
										sprachteil = new Dictionary<string, string>();
										sprachVerzeichnis.Add(schlüssel, sprachteil);
									}

									// If a key is repeated under the same language, Add throws,
									// and the catch then replaces the whole table with null.
									sprachteil.Add(sprache, inhalt);
								}
							}
						}
						else
						{
							sprachVerzeichnis = null;
						}
					}
				}
			}
			catch (Exception)
			{
				sprachVerzeichnis = null;
			}

			UebersetzungsHelper.Sprachverzeichnis = sprachVerzeichnis;
		}
	}
}
