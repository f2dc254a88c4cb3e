using System.Collections.Concurrent;
using IxveNor.EBilanz.Core.Core.Enums;
using IxveNor.EBilanz.Core.Kontenzuordnung.Tree;
using IxveNor.StandardEBilanzKontenzuordnungEditor.Core.Kontenzuordnung.Models;

namespace IxveNor.StandardEBilanzKontenzuordnungEditor.Core.Kontenzuordnung.Interfaces;

/// <summary>
/// Definiert Methoden zur Verwaltung einer Standardkontenzuordnung.
/// </summary>
public interface IStandardKontenzuordnungManager
{
    #region ================================================================= [Methods] ====

    /// <summary>
    /// Lists the chart options offered for selection, each paired with its display text.
    /// </summary>
    public IEnumerable<KontenrahmenModel> GetKontenrahmen();

    /// <summary>
    /// Lädt die angegebene Standardkontenzuordnung <paramref name="kontenrahmen"/> in der angegebenen <see cref="Berichtsart"/>
    /// <paramref name="berichtsart"/>.
    /// </summary>
    /// <param name="berichtsart">Die Berichtsart.</param>
    /// <param name="angaben">Der Datenspiegel.</param>
    /// <param name="kontenrahmen">Der Kontenrahmen.</param>
    /// <param name="cancellationToken">Das Cancellation-Token.</param>
    public Task<KontenzuordnungTree> LoadKontenzuordnungAsync(
        Berichtsart berichtsart,
        EBilanz.Core.Angaben.Interfaces.IAngaben angaben,
        string kontenrahmen,
        ConcurrentDictionary<string, StandardKontoZuordnungContainer> standardKontoZuordnungContainers,
        CancellationToken cancellationToken);

    /// <summary>
    /// Persists the assignments for one chart under the given version, taking the account
    /// containers and the assignment trees together so both are written from the same state.
    /// </summary>
    public Task SaveKontenzuordnungAsync(
        string kontenrahmen,
        Version version,
        IEnumerable<StandardKontoZuordnungContainer> standardKontoZuordnungContainers,
        IEnumerable<KontenzuordnungTree> kontenzuordnungTrees,
        CancellationToken cancellationToken);

    #endregion
}
