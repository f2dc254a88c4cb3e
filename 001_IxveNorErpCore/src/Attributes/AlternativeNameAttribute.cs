/*
 * Attaches one alternative name string to a member and reads it back from a MemberInfo through
 * reflection.
 */
using System;
using System.Reflection;


namespace IxveNor.Erp.Core.Attributes
{
	public class AlternativeNameAttribute : Attribute
	{
		public AlternativeNameAttribute(string alternativeName)
		{
			AlternativeName = alternativeName;
		}

		public string AlternativeName { get; }

		public static AlternativeNameAttribute GetFromMemberInfo(MemberInfo memberInfo)
		{
			// Returns null when the member carries no such attribute.
			return memberInfo.GetCustomAttribute(typeof(AlternativeNameAttribute)) as AlternativeNameAttribute;
		}
	}
}
