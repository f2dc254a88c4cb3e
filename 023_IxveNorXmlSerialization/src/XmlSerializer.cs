using System.IO;
using System.Security;
using System.Text;
using System.Xml;

namespace IxveNor.XmlSerialization;

/// <summary>
/// A static class for serializing and deserializing objects to and from XML.
/// </summary>
public static class XmlSerializer
{
    /// <summary>
    /// Provides methods for serializing objects to XML in different ways.
    /// </summary>
    public class XmlWriterSettingsDefinitions
    {
        /// <summary>
        /// Get a predefined instance of <see cref="XmlWriterSettings"/>
        /// which defines the character encoding to UTF8
        /// and uses indentation without adding any new lines.
        /// </summary>
        /// <returns>An instance of <see cref="XmlWriterSettings"/>.</returns>
        public static XmlWriterSettings GetOneLineXmlWriterSettings()
        {
            // Indent is true, but IndentChars and NewLineChars are empty, so no whitespace is
            // added between elements and the whole document comes out on one line.
            // NewLineHandling.None leaves line breaks inside text and attribute values as they
            // are, so those can still span lines.
            return new XmlWriterSettings()
            {
                Encoding = Encoding.UTF8,
                Indent = true,
                IndentChars = string.Empty,
                NewLineOnAttributes = false,
                NewLineChars = string.Empty,
                NewLineHandling = NewLineHandling.None
            };
        }

        /// <summary>
        /// Get a predefined instance of <see cref="XmlWriterSettings"/>
        /// which defines the character encoding to UTF8 and
        /// uses indentation without restricting usage of new lines.
        /// </summary>
        /// <returns>An instance of <see cref="XmlWriterSettings"/>.</returns>
        public static XmlWriterSettings GetStandardXmlWriterSettings()
        {
            // IndentChars and NewLineChars keep their defaults of two spaces and the platform
            // newline. ConformanceLevel.Document requires a single root element, which a
            // serialized object always has.
            return new XmlWriterSettings()
            {
                Encoding = Encoding.UTF8,
                Indent = true,
                NewLineOnAttributes = false,
                NewLineHandling = NewLineHandling.None,
                ConformanceLevel = ConformanceLevel.Document
            };
        }
    }

    /// <summary>
    /// An encoded <see cref="StringWriter"/>.
    /// </summary>
    private class EncodingStringWriter : StringWriter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EncodingStringWriter"/> class.
        /// </summary>
        /// <param name="encoding">The encoding to use.</param>
        public EncodingStringWriter(Encoding encoding)
        {
            // StringWriter reports UTF-16 by default, and XmlWriter takes the encoding named in
            // the XML declaration from the writer. Overriding Encoding makes the declaration match
            // the requested settings, for example utf-8 instead of utf-16, even though the text
            // itself stays a .NET string.
            Encoding = encoding;
        }

        /// <summary>
        /// Gets the encoding to use.
        /// </summary>
        /// <returns>The encoding to use.</returns>
        public override Encoding Encoding { get; }
    }

    /// <summary>
    /// Serialize an object to byte array (e.g. for saving to database binary/blob/byte[]).
    /// </summary>
    /// <typeparam name="T">The type of the object to serialize.</typeparam>
    /// <param name="obj">The object to serialize.</param>
    /// <returns>
    /// The serialized object as byte array (e.g. for saving to database binary/blob/byte[]).
    /// </returns>
    public static byte[] Serialize<T>(T obj)
    {
        using MemoryStream memoryStream = new();
        // The serializer writes UTF-8 by default, which is why SerializeXmlString and
        // DeserializeXmlString convert with Encoding.UTF8.
        new System.Xml.Serialization.XmlSerializer(typeof(T)).Serialize(memoryStream, obj);
        memoryStream.Position = 0L;
        return memoryStream.ToArray();
    }

    /// <summary>
    /// Serialize an object to an XML string.
    /// </summary>
    /// <typeparam name="T">The type of the object to serialize.</typeparam>
    /// <param name="obj">The object to serialize.</param>
    /// <returns>The serialized object as an XML string.</returns>
    public static string SerializeXmlString<T>(T obj)
    {
        var resultBytes = Serialize(obj);
        return Encoding.UTF8.GetString(resultBytes);
    }

    /// <summary>
    /// Serializes the object to an XML string with the given settings.
    /// </summary>
    /// <typeparam name="T">The type of the object to serialize.</typeparam>
    /// <param name="obj">The object to serialize.</param>
    /// <param name="settings">The settings to use for serialization.</param>
    /// <returns>The serialized object as an XML string.</returns>
    public static string SerializeXml<T>(T obj, XmlWriterSettings settings)
    {
        using EncodingStringWriter? encodingStringWriter = new(settings.Encoding);
        using XmlWriter xmlWriter = XmlWriter.Create(encodingStringWriter, settings);
        new System.Xml.Serialization.XmlSerializer(typeof(T)).Serialize(xmlWriter, obj);
        return encodingStringWriter.ToString();
    }

    /// <summary>
    /// Serializes the object to a one-line XML string and escapes it.
    /// </summary>
    /// <typeparam name="T">The type of the object to serialize.</typeparam>
    /// <param name="obj">The object to serialize.</param>
    /// <returns>The serialized, escaped object as an XML string.</returns>
    public static string SerializeXmlEscape<T>(T obj)
    {
        // The one-line XML has every <, >, &, " and ' replaced by an entity. This lets the result
        // sit as text or an attribute value inside other XML, and callers must unescape it before
        // deserializing.
        return SecurityElement.Escape(SerializeXml(obj, XmlWriterSettingsDefinitions.GetOneLineXmlWriterSettings()));
    }

    /// <summary>
    /// Deserializes the given byte array to an object of type T.
    /// </summary>
    /// <typeparam name="T">The type of the object to deserialize.</typeparam>
    /// <param name="inputBytes">The byte array to deserialize.</param>
    /// <returns>The deserialized object.</returns>
    public static T Deserialize<T>(byte[] inputBytes)
    {
        using MemoryStream memoryStream = new(inputBytes);
        memoryStream.Seek(0L, SeekOrigin.Begin);
        // Malformed XML, or a root element that does not match T, makes Deserialize throw
        // InvalidOperationException before the cast runs.
        return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(memoryStream)!;
    }

    /// <summary>
    /// Deserializes the given XML string to an object of type T.
    /// </summary>
    /// <typeparam name="T">The type of the object to deserialize.</typeparam>
    /// <param name="xmlString">The XML string to deserialize.</param>
    /// <returns>The deserialized object.</returns>
    public static T DeserializeXmlString<T>(string xmlString)
    {
        // The string is encoded to UTF-8 bytes, so an encoding named in its XML declaration should
        // be UTF-8 to match those bytes.
        return Deserialize<T>(Encoding.UTF8.GetBytes(xmlString));
    }
}
