/*
 * A typed log is a list of entries that all derive from the base entry type, with a title and
 * category fixed at construction.
 */
using System.Collections.Generic;

namespace IxveNor.Protokollierung.Contracts
{
    public class Protokoll<T> : List<T>
        where T : BaseProtokollEintrag
    {
        public Protokoll(string bezeichnung, ProtokollKategorie kategorie)
        {
            Bezeichnung = bezeichnung;
            Kategorie = kategorie;
        }

        public string Bezeichnung { get; }
        public ProtokollKategorie Kategorie { get; }
    }
}
