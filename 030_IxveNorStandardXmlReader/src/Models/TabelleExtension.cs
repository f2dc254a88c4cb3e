/*
 * Derives the memo extra table's name by appending _EXTRA to the table name, so KUNDE becomes
 * KUNDE_EXTRA.
 */
namespace IxveNor.StandardXmlReader.Models
{
    public static class TabelleExtension
    {
        public const string MemoExtraTableNameSuffix = "_EXTRA";

        public static string GetMemoExtraTableName(this Tabelle tabelle)
        {
            return tabelle.Name + MemoExtraTableNameSuffix;
        }
    }
}
