using System;
using System.Linq;
using System.Reflection;

namespace Welrotec.Web.Core.Extensions
{
    public static class ReflectionExtensions
    {
        /// <summary>
        /// The member's attribute of the type, or null.
        /// </summary>
        public static T GetCustomAttribute<T>(this MemberInfo member, bool inherit) where T : Attribute
        {
            return member.GetCustomAttributes(typeof(T), inherit).Cast<T>().FirstOrDefault();
        }
    }
}
