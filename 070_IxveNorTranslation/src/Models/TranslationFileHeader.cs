/*
 * Shape of the header line, which carries the language identifier.
 */
using System.Text.Json.Serialization;

namespace IxveNor.Translation.Models
{
    internal class TranslationFileHeader
    {
        [JsonPropertyName("Identifier")]
        public string Identifier { get; set; }
    }
}
