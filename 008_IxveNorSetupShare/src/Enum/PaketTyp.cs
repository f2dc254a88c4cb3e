/*
 * Package kinds: a Dummy plus the Zip, Msi, Exe, Msp and Msu formats.
 */
namespace IxveNor.Setup.Share.Enum
{
    public enum PaketTyp
    {
        Dummy,
        Zip,
        Msi,
        Exe,
        Msp,
        Msu
    }
}
