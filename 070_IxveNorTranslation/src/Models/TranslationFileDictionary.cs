/*
 * Shape of the content line: a JSON object with a Dictionary array of entries.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace IxveNor.Translation.Models
{
    internal class TranslationFileDictionary
    {
        [JsonPropertyName("Dictionary")]
        public List<TranslationEntry> Dictionary { get; set; }
    }
}
