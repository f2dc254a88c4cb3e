/*
 * Declares the KostenartTyp enum, which names no members.
 */
namespace IxveNor.Kostenrechnung.Common.Kostenarten.Enums
{
    public enum KostenartTyp
    {
    }
}
