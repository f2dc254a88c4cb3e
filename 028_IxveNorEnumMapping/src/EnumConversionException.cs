using System;

namespace IxveNor.EnumMapping
{
    /// <summary>
    /// Exception wird geworfen bzw. das Mapping beim auswerten fehlschlägt.
    /// Einfach zu behandelnde Exception tritt dann auf, wenn ein Typ verändert wird
    /// aber alte Daten weiter benutzt werden und die Daten nicht mehr typsicher sind.
    /// </summary>
    /// <typeparam name="T">Enumerationstyp</typeparam>
    public class EnumConversionException<T> : Exception where T : Enum
    {
        /// <summary>
        /// Used when stored text cannot be mapped to T.
        /// </summary>
        public EnumConversionException(string sourceText) : 
            base($"Es ist keine Konvertierung von '{sourceText}' in den Typ '{typeof(T).Name}' möglich bzw. nicht definiert.")
        { }

        /// <summary>
        /// Used when an item of T has no text mapping.
        /// </summary>
        public EnumConversionException(T sourceValue) : 
            base($"Es ist keine Konvertierung von '{typeof(T).Name}.{sourceValue}' zu System.String möglich bzw. nicht definiert.")
        { }
    }
}
