/*
 * Numeric data type whose Accuracy selects single, double or decimal precision.
 */
namespace IxveNor.Erp.Core.DataTypes
{
    public struct FloatType : IDataType
    {
        public FloatType(AccuracyKind accuracy)
        {
            this.Accuracy = accuracy;
        }

        public AccuracyKind Accuracy { get; }

        public enum AccuracyKind
        {
            Single, Double, Decimal
        }
    }
}
