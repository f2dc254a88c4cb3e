/*
 * One entry of a file's content line: German source text, optional context and translation, mapped
 * from JSON properties of the same names.
 */
using System.Text.Json.Serialization;

namespace IxveNor.Translation.Models
{
    internal class TranslationEntry
    {
        [JsonPropertyName("German")]
        public string German { get; set; }

        [JsonPropertyName("Context")]
        public string Context { get; set; }

        [JsonPropertyName("Translated")]
        public string Translated { get; set; }
    }
}
