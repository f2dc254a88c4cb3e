/*
 * Converts between enum values and a stored representation in both directions.
 */
using System;

namespace IxveNor.EnumMapping
{
    public interface IEnumStorageConverter
    {
        Enum ConvertToEnum(object storage);

        object ConvertToStorage(Enum value);
    }
}
