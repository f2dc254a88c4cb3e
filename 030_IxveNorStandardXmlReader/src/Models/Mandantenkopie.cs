/*
 * Groups three MandantenkopieSql settings named Allgemein, Komplett and Stammdaten; the debugger
 * display shows all three at once.
 */
using System.Diagnostics;

namespace IxveNor.StandardXmlReader.Models
{
    [DebuggerDisplay("Allgemein={Allgemein}, Komplett={Komplett}, Stammdaten={Stammdaten}")]
    public class Mandantenkopie
    {
        public MandantenkopieSql Allgemein { get; set; }

        public MandantenkopieSql Komplett { get; set; }

        public MandantenkopieSql Stammdaten { get; set; }
    }
}
