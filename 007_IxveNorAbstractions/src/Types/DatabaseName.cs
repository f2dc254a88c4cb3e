/*
 * Wraps a database name string in a ValueType. Instances are built only through Create, which
 * returns null for null or empty text instead of an instance.
 */
using System;

namespace IxveNor.Abstractions.Types
{
    public class DatabaseName : ValueType<String>
    {
        #region Constructors

        DatabaseName(String value)
            : base(value)
        {
        }

        #endregion Constructors

        #region Methods

        public static DatabaseName Create(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return null;
            }

            return new DatabaseName(value);
        }

        #endregion Methods
    }
}
