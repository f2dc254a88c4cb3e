/*
 * Comparison kinds: equality plus the strict and non-strict less-than and greater-than orderings.
 */
namespace IxveNor.Setup.Share.Models.Setup
{
    public enum CompareOperator
    {
        Equal,
        LessThan,
        GreaterThan,
        LessThanOrEqual,
        GreaterThanOrEqual,
    }
}
