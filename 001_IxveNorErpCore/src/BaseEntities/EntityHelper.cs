using System;
using System.Linq.Expressions;
using System.Reflection;
using IxveNor.Erp.Core.Attributes;

namespace IxveNor.Erp.Core.BaseEntities
{
    /// <summary>
    /// Replacement for .Net 4.5 CallerMemberName
    /// </summary>
    public static class EntityHelper
    {
        /// <summary>
        /// returns the mebmer member info
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression"></param>
        /// <returns></returns>
        public static MemberInfo GetMemberInfo<T>(Expression<Func<T, object>> propertyExpression)
        {
            // Nested access such as m => m.A.B yields the member B, not A.
            return GetMember(propertyExpression);
        }

        /// <summary>
        /// returns the mebmer member info
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression"></param>
        /// <returns></returns>
        public static PropertyInfo GetPropertyInfo<T>(Expression<Func<T, object>> propertyExpression)
        {
            // Fields are valid members here but are rejected below, so only properties pass.
            var member = GetMemberInfo(propertyExpression);

            if (member is PropertyInfo)
            {
                return (PropertyInfo)member;
            }

            throw new ArgumentException("Keine PropertyInfo vorhanden");
        }

        /// <summary>
        /// Gibt den Namen der Eigenschaft des Models zurück
        /// Z.B. GetMemberName((Model m) => m.Property);
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression">Z.B. (Model m) => m.Property</param>
        /// <returns>Name der Eigenschaft</returns>
        public static string GetMemberName<T>(Expression<Func<T, object>> propertyExpression)
        {
            return GetMemberName(GetMemberInfo(propertyExpression));
        }

        /// <summary>
        /// returns the property name or the alternative name
        /// </summary>
        /// <param name="memberInfo"></param>
        /// <returns></returns>
        public static string GetMemberName(MemberInfo memberInfo)
        {
            // The AlternativeNameAttribute name takes precedence over the CLR member name.
            var alternativeNameAttribute = AlternativeNameAttribute.GetFromMemberInfo(memberInfo);
            return alternativeNameAttribute == null ? memberInfo.Name : alternativeNameAttribute.AlternativeName;
        }

        /// <summary>
        /// Gibt die entsprechende member info zurück
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="expression"></param>
        /// <returns></returns>
        // ReSharper disable once ParameterTypeCanBeEnumerable.Local
        private static MemberInfo GetMember<TModel, TProperty>(Expression<Func<TModel, TProperty>> expression)
        {
            // A lambda typed Func<T, object> boxes value-type members. For example, m => m.Id with
            // an int Id becomes Convert(m.Id), a UnaryExpression around the member access.
            var member = expression.Body as MemberExpression;
            if (member == null)
            {
                var unary = expression.Body as UnaryExpression;
                if (unary != null)
                {
                    // The operand must be a member access. Something like m => (object)(m.A + 1)
                    // fails this cast with InvalidCastException, not ArgumentException.
                    member = (MemberExpression)unary.Operand;
                }

                if (member == null)
                {
                    throw new ArgumentException($"Expression '{expression}' not supported.", "expression");
                }
            }
            return member.Member;
        }
    }
}
