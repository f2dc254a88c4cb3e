/*
 * Integer data type that records its width in bits, e.g. 32 for Int.
 */
namespace IxveNor.Erp.Core.DataTypes
{
    public struct IntegerType : IDataType
    {
        public IntegerType(int bitCount)
        {
            this.BitCount = bitCount;
        }

        public int BitCount { get; }

    }
}
