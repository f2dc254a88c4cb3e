using System;
using IxveNor.SearchCH.Transfer;

namespace IxveNor.SearchCH.Legacy
{
    /// <summary>
    /// Only the older host calls this. The members are marked obsolete to warn other callers away.
    /// </summary>
    public interface ISearchChLegacyEntry
    {
        /// <summary>
        /// Initialisiert SearchCH.
        /// </summary>
        /// <param name="transferData"></param>
        [Obsolete("Nur für Delphi")]
        void Initialize(TransferData transferData);

        /// <summary>
        /// Zeigt den SearchCH Dialog an.
        /// </summary>
        /// <returns></returns>
        [Obsolete("Nur für Delphi")]
        SearchResult? Show();
    }
}
