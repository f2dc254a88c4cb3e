/*
 * String data type holding the length returned by GetStringLength.
 */
namespace IxveNor.Erp.Core.DataTypes
{
    public struct StringType : IDataType
    {
        public StringType(int length)
        {
            this.Length = length;
        }

        public int Length { get; }
    }
}
