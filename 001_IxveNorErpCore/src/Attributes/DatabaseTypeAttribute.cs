/*
 * Tags a member with a SqlDbType and reads that tag back through reflection, returning null when
 * the member has none.
 */
using System;
using System.Data;
using System.Reflection;

namespace IxveNor.Erp.Core.Attributes
{
	public class DatabaseTypeAttribute : Attribute
	{
		public DatabaseTypeAttribute(SqlDbType sqlDbType)
		{
			SqlDbType = sqlDbType;
		}

		public SqlDbType SqlDbType { get; }

		public static DatabaseTypeAttribute GetFromMemberInfo(MemberInfo memberInfo)
		{
			return memberInfo.GetCustomAttribute(typeof(DatabaseTypeAttribute)) as DatabaseTypeAttribute;
		}
	}
}
