/*
 * Returns an enum value's DisplayAttribute name by looking up the field named by the value's
 * ToString. Undefined values, combined flag values and values without the attribute give an empty
 * string.
 */
using System;
using System.Reflection;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers
{
    public static class EnumHelper
    {
        public static string Display(this Enum type)
        {
            return type.GetCustomAttribute<DisplayAttribute>()?.Name ?? "";
        }

        private static TAttr GetCustomAttribute<TAttr>(this Enum type)
            where TAttr : Attribute
        {
            return type.GetType().GetTypeInfo().GetDeclaredField(type.ToString())
                ?.GetCustomAttribute<TAttr>();
        }
    }
}
