/*
 * Loads the MSI product definitions from a JSON file embedded in an assembly and counts the
 * product codes they hold. Read errors are logged and leave the list unchanged, so callers get an
 * empty or partial list rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using IxveNor.Setup.Engine.Models;
using IxveNor.Setup.Share.Interfaces;

namespace IxveNor.Setup.Engine.Helper
{
    [Serializable]
    public static class MsiDefinitionHelper
    {
        /// <summary>
        /// Liest ProductCodes aus einem internen Json-File ein.
        /// </summary>
        /// <param name="msiProductDefinitions"></param>
        /// <param name="methoden"></param>
        /// <param name="assembly"></param>
        public static void LiesMsiProductDefinitions(this List<MsiProductDefinition> msiProductDefinitions, 
            IExternalMethods methoden, Assembly assembly = null)
        {
            Stream stream = null;
            try
            {
                // With no assembly given, the assembly running this code is searched, and the
                // resource name is built from that assembly's simple name.
                assembly ??= Assembly.GetExecutingAssembly();
                //Aufloesung. z. B. SetupEngine.Json.MsiProductDefinition.json
                var resource = $"{assembly.GetName().Name}.Json.MsiProductDefinition.json";
                stream = assembly.GetManifestResourceStream(resource);
                if (stream == null)
                    throw new MissingManifestResourceException($"Json-Resource \"{resource}\" nicht gefunden.");
                var streamReader = new StreamReader(stream);
                var content = streamReader.ReadToEnd();

                // Deserialization finishes before AddRange, so a parse error adds no entries at
                // all; the results are appended to any entries already in the list.
                msiProductDefinitions.AddRange(methoden.Json.ConvertString<List<MsiProductDefinition>>(content));
            }
            catch (Exception ex)
            {
                methoden.Logging.Exception($"Fehler beim Lesen der MSI-ProductCodes für die Deinstallation: {ex.Message}", ex);
            }
            finally
            {
                stream?.Close();
            }
        }

        /// <summary>
        /// Ermittelt die Gesamtzahl an ProductCodes.
        /// </summary>
        /// <param name="msiProductDefinitions"></param>
        /// <returns></returns>
        public static int AllCount(this List<MsiProductDefinition> msiProductDefinitions)
        {
            var ergebnis = 0;
            // Sums the ProductCodes of every definition: two definitions with 2 and 3 codes give
            // 5.
            msiProductDefinitions.ForEach(msi => ergebnis += msi.ProductCodes.Count);
            return ergebnis;
        }
    }
}
