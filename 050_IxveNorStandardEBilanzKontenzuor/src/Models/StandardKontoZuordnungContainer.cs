using IxveNor.EBilanz.Core.Core.Enums;
using IxveNor.EBilanz.Core.Konten.Models;
using IxveNor.EBilanz.Core.Kontenzuordnung.Models;

namespace IxveNor.StandardEBilanzKontenzuordnungEditor.Core.Kontenzuordnung.Models;

/// <summary>
/// Stellt einen Container für eine Standardkontenzuordnung dar.
/// </summary>
public class StandardKontoZuordnungContainer(KontoItem konto)
{
    #region =============================================================== [Properties] ====

    /// <summary>
    /// One assignment container per combination of report type and legal form; a second entry for
    /// the same pair replaces or collides with the first, never adds to it.
    /// </summary>
    public Dictionary<(Berichtsart, RechtsformArt), KontoZuordnungContainer> KontoZuordnungContainers { get; } = [];

    /// <summary>
    /// Das Konto eines Kontenzuordnungscontainers.
    /// </summary>
    public KontoItem Konto { get; set; } = konto;

    #endregion
}
