/*
 * Kinds of setup function. FuehreDateiAus, RegistriereDll and the other function classes each pass
 * one of these to their base constructor.
 */
namespace IxveNor.Setup.Share.Enum
{
    public enum SetupFunktionen
    {
        EntferneDatei,
        FuehreDateiAus,
        DatenOrdnerZugriffsrechteAnpassen,
        SqlServerProtokollKopieren,
        RegistriereAssembly,
        WindowsService,
        RegistriereDll,
        EntferneOrdner,
        PruefeXmlVersion,
        DeregistriereDll
    }
}
