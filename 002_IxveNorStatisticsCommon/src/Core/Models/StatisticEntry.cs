/*
 * Carries one encrypted payload as Base64 text, together with the vector string its encryption
 * used.
 */
namespace IxveNor.Statistics.Common.Core.Models
{
    public class StatisticEntry
    {
        public const string AesKey = "AES_KEY_PLACEHOLDER";
        public  const string Block = "BLOCK_PLACEHOLDER";
        public string Vector { get; set; }
        public string RouteStatistics { get; set; }
    }
}
