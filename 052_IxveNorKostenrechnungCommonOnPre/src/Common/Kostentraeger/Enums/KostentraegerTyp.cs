/*
 * Declares the KostentraegerTyp enum, which names no members.
 */
namespace IxveNor.Kostenrechnung.Common.Kostentraeger.Enums
{
    public enum KostentraegerTyp
    {
    }
}
