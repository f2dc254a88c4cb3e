/*
 * Pairs a Kontenrahmen value with a Bezeichnung string, both set once through the primary
 * constructor and read-only afterwards.
 */
using IxveNor.StandardEBilanzKontenzuordnungEditor.Core.Kontenzuordnung.Enums;

namespace IxveNor.StandardEBilanzKontenzuordnungEditor.Core.Kontenzuordnung.Models;

public class KontenrahmenModel(Kontenrahmen kontenrahmen, string bezeichnung)
{
    #region =============================================================== [Properties] ====

    public Kontenrahmen Kontenrahmen { get; } = kontenrahmen;

    /// <summary>
    /// No null check is made, so this holds whatever string the caller passes.
    /// </summary>
    public string Bezeichnung { get; } = bezeichnung;

    #endregion
}
