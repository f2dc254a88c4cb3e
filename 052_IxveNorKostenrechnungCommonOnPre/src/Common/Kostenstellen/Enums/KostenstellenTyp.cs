/*
 * Declares the KostenstellenTyp enum, which names no members.
 */
namespace IxveNor.Kostenrechnung.Common.Kostenstellen.Enums
{
    public enum KostenstellenTyp
    {
    }
}
