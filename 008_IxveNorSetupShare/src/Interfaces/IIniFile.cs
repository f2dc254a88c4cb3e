/*
 * Reads an INI file given by its path: all section names, one whole section, or one value with a
 * standard value passed in. Single values are written back, with success reported as a bool.
 */
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Setup;
using System.Collections.Generic;

namespace IxveNor.Setup.Share.Interfaces
{
    public interface IIniFile
    {
        List<string> HoleAbschnittNamen(ComparablePath iniDateiPfad);

        IniFileSection HoleWerte(string abschnittName, ComparablePath iniDateiPfad);

        string HoleIniDateiWert(string abschnittName, string wertName, string standardWert, ComparablePath iniDateiPfad);

        bool SchreibeIniDateiWert(string abschnittName, string wertName, string wert, ComparablePath iniDateiPfad);
    }
}
