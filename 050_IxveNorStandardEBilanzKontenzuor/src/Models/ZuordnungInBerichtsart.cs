using IxveNor.EBilanz.Core.Core;
using IxveNor.EBilanz.Core.Core.Enums;
using IxveNor.EBilanz.Core.Kontenzuordnung.Enums;

namespace IxveNor.StandardEBilanzKontenzuordnungEditor.Core.Kontenzuordnung.Models;

/// <summary>
/// Stellt ein Tupel für eine Zuordnung in einer <see cref="Berichtsart"/> und dem dazugehörigen <see cref="ZuordnungsStatus"/> dar.
/// </summary>
/// <remarks>
/// <see cref="ZuordnungInBerichtsart"/> stelle eine Zwischenebene für protokollierten Elemente eines <see cref="LogOverlayEntry"/> dar. Die Klasse ist notwendig,
/// weil die Konvertierung pro <see cref="Berichtsart"/> und pro <see cref="ZuordnungsStatus"/> unterschiedliche Protokolleinträge verlangt, so können für die
/// Konvertierungen nach <see cref="Berichtsart.HGB310"/> und <see cref="Berichtsart.KstG"/> unterschiedliche Inhalte für den Status <see cref="ZuordnungsStatus.NichtErfolgt"/> vorliegen.
/// </remarks>
/// <param name="Berichtsart">Die Berichtsart.</param>
/// <param name="ZuordnungsStatus">Der Status der Zuordnung.</param>
public record ZuordnungInBerichtsart(Berichtsart Berichtsart, ZuordnungsStatus ZuordnungsStatus);
