/*
 * Builder result codes: 0 to 2 give the overall outcome, and values from 1001 name specific
 * failures.
 */
using System;

namespace IxveNor.Setup.Share.Enum.Builder
{
    public enum FehlerCodes
    {
        Erfolgreich = 0, Warnung = 1, Fehler = 2,
        UnbekannterFehler = 1001,
        ArchivErzeugungFehler = 1202,

        DateiNichtGefunden = 1404,
        OrdnerNichtGefunden = 1407,

        SetupKonnteNichtErzeugtWerden = 1408
    }
}
