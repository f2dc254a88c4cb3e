using System;
using System.Collections.Generic;

namespace IxveNor.EnumMapping
{
    /// <summary>
    /// Klasse kapselt die Konvertierung zwischen String (bzw. Storage Objekt) und Enumeration.
    /// Kann benutzt werden als Typkonverter, wenn die Enumeration explizit typisiert ist.
    /// Kann genutzt werden in DB-Business-Objekten, wenn eine Mapping-Enumeration das Speicherformat repräsentieren soll.
    /// </summary>
    /// <typeparam name="T">Enumerationtyp</typeparam>
    public class EnumConverter<T> : IEnumStorageConverter where T : Enum
    {
        // Konvertier Wörterbücher
        private Dictionary<string, T> StringToEnumDictionary { get; }
        private Dictionary<T, string> EnumToStringDictionary { get; }

        // Konvertier Funktionen
        private StringToEnumDelegate StringToEnumFunction { get; }
        private EnumToStringDelegate EnumToStringFunction { get; }

        /// <summary>
        /// Custom mapping from an enum item to its stored text.
        /// </summary>
        public delegate string EnumToStringDelegate(T value);
        public delegate T StringToEnumDelegate(string value);
        
        /// <summary>
        /// Default Konstruktor, baut intern eine Konvertiertabelle auf, in der
        /// String <-> Enum Einträge gespeichert sind.
        /// String wird entweder nach vorhandenen Attributen gewählt (falls definiert),
        /// ansonsten darunter der Enumerationswert.
        /// </summary>
        public EnumConverter()
        {
            // Lookups are built once per instance. Duplicate mapped texts make Add throw, and the
            // constructor reports that as EnumConversionException.
            EnumToStringDictionary = new Dictionary<T, string>();
            StringToEnumDictionary = new Dictionary<string, T>();

            // Default Mapping für String <-> Enum erstellen
            foreach (T enumItem in Enum.GetValues(typeof(T)))
            {
                try
                {
                    // Items with an attribute Value store its string form, and all others store
                    // the item name.
                    if (EnumMapper.TryGetValueByEnumItem(enumItem, out object text))
                    {
                        EnumToStringDictionary.Add(enumItem, text.ToString());
                        StringToEnumDictionary.Add(text.ToString(), enumItem);
                    }
                    else
                    {
                        EnumToStringDictionary.Add(enumItem, enumItem.ToString());
                        StringToEnumDictionary.Add(enumItem.ToString(), enumItem);
                    }
                }
                catch
                {
                    throw new EnumConversionException<T>(enumItem);
                }
            }
        }

        /// <summary>
        /// Konstruktor der verwendet wird wenn String->Enum und Enum->String
        /// Mapping Tabelle unterschiedlich sein soll. 
        /// Bei dem Konstruktor wird nur Enum->String konvertiert,
        /// da alle Strings aus der Enum abgeleitet sind.
        /// </summary>
        /// <param name="toStringFunction">Konvertiert ein Enumerations-Wert in einer</param>
        public EnumConverter(EnumToStringDelegate toStringFunction)
        {
            if (toStringFunction == null)
                throw new ArgumentNullException(nameof(toStringFunction));

            EnumToStringFunction = toStringFunction;

            // Only text-to-enum uses the table here. Enum-to-text goes through the function
            // because EnumToStringDictionary stays null.
            StringToEnumDictionary = new Dictionary<string, T>();

            // Default Mapping für String <-> Enum erstellen
            foreach (T enumItem in Enum.GetValues(typeof(T)))
            {
                string text = toStringFunction(enumItem);
                // Two items producing the same text make Add throw ArgumentException, which is not
                // wrapped here.
                StringToEnumDictionary.Add(text, enumItem);
            }
        }

        /// <summary>
        /// Konstruktor der verwendet wird, wenn unterschiedlichen Mappingen
        /// für den Cross-Konvert von Enum zu String und String zu Enum
        /// erfolgen solll. 
        /// Beide Konvert-Funktionen müssen angegeben werden.
        /// </summary>
        /// <param name="toStringFunction">Konvert-Funktion von Enum zu String</param>
        /// <param name="toEnumFunction">Konvert-Funktion von String zu Enum</param>
        /// <exception cref="ArgumentNullException"></exception>
        public EnumConverter(EnumToStringDelegate toStringFunction, StringToEnumDelegate toEnumFunction)
        {
            EnumToStringFunction = toStringFunction ?? throw new ArgumentNullException(nameof(toStringFunction));
            StringToEnumFunction = toEnumFunction ?? throw new ArgumentNullException(nameof(toEnumFunction));
        }

        /// <summary>
        /// Konvertiert aus <param name="text" />den String in das
        /// Enumerations-Datenformat <typeparam name="T"/>.
        /// </summary>
        /// <param name="text">Zu konvertierter Text</param>
        /// <returns>Konvertierter Wert im Zielformat</returns>
        /// <exception cref="EnumConversionException{T}"></exception>
        public T ConvertStringToEnum(string text)
        {
            // KeyNotFoundException for unknown text, and ArgumentNullException for null text, both
            // surface as EnumConversionException.
            try
            {
                // Enum anhand den Mapping aus der Hash-Table nehmen
                if (StringToEnumDictionary != null)
                    return StringToEnumDictionary[text];

                // Enum anhand Konvertierungsfunktion nehmen
                if (StringToEnumFunction != null)
                    return StringToEnumFunction(text);

                // Wenn das nicht funktioniert, dann gibt es keine Umwandlung
                throw new InvalidOperationException($"Es ist keine Umwandlung String -> Enum definiert");

            }
            catch
            {
                // Wenn der Text nicht zugeordnet werden konnte, dann Exception
                throw new EnumConversionException<T>(text);
            }
        }

        /// <summary>
        /// Konvertiert aus <param name="value">Datenwert</param>> das Enumerations-Datenformat <typeparam name="T"></typeparam> nach string.
        /// </summary>
        /// <param name="value">Zu konvertierter Wert</param>
        /// <returns>Konvertierter Text im Zielformat</returns>
        /// <exception cref="EnumConversionException{T}"></exception>
        public string ConvertEnumToString(T value)
        {
            // An item missing from the table, such as an undefined numeric value, surfaces as
            // EnumConversionException.
            try
            {
                // Dictionary string kommt aus Enum
                if (EnumToStringDictionary != null)
                    return EnumToStringDictionary[value];

                // Function string kommt aus Enum
                if (EnumToStringFunction != null)
                    return EnumToStringFunction(value);

                // Wenn das nicht funktioniert, dann gibt es keine Umwandlung
                throw new InvalidOperationException($"Es ist keine Umwandlung Enum -> String definiert.");
            }
            catch
            {
                // Wenn der Text nicht zugeordnet werden konnte, dann Exception
                throw new EnumConversionException<T>(value);
            }
        }

        /// <summary>
        /// Storage values that are not strings become null and fail as unknown text.
        /// </summary>
        Enum IEnumStorageConverter.ConvertToEnum(object storage)
           => ConvertStringToEnum(storage as string);

        /// <summary>
        /// Throws InvalidCastException if the value is not of type T.
        /// </summary>
        object IEnumStorageConverter.ConvertToStorage(Enum value)
            => ConvertEnumToString((T)value);
    }
}
