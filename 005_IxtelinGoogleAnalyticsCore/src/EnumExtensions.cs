/*
 * True only for Nullable<T> over an enum type; a plain enum type returns false.
 */
using System;
using System.Reflection;

namespace Ixtelin.GoogleAnalytics.Core
{
    public static class EnumExtensions
    {
        public static bool IsNullableEnum(this Type t)
        {
            Type u = Nullable.GetUnderlyingType(t);
            return (u != null) && u.GetTypeInfo().IsEnum;
        }
    }
}
