using System;

namespace IxveNor.EnumMapping
{
    /// <summary>
    /// Attribut für die Enumeration, kann gesetzt werden für die Anzeige (Text)
    /// und ein bestimmter Wert (Value) übergeben werden, der aus der 
    /// Datenbank gelesen wird oder auch als String verwendet wird aus 
    /// SQL oder anderem
    /// </summary>
    public class EnumMapperAttribute : Attribute
    {
        /// <summary>
        /// Display text. When it is null, GetText falls back to the item name.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Stored value. An integer value is converted to the enum's underlying type when read.
        /// </summary>
        public object Value { get; set; }
    }
}
