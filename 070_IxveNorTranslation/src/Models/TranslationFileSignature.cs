/*
 * Signature line; System.Text.Json reads the byte array from a Base64 string.
 */
using System.Text.Json.Serialization;

namespace IxveNor.Translation.Models
{
    internal class TranslationFileSignature
    {
        [JsonPropertyName("Signature")]
        public byte[] Signature { get; set; }
    }
}
