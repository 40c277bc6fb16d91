/*
 * Extensions that return the first attribute of a given type on a method, or null when there is
 * none; inherit is forwarded to GetCustomAttributes, and the generic form casts the result to T.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Onyx
{
    public static class MethodInfoExtender
    {
        public static object GetFirstCustomAttribute(
            this MethodInfo methodInfo,
            Type type,
            bool inherit)
        {
            return methodInfo.GetCustomAttributes(type, inherit).FirstOrDefault();
        }
        
        public static T GetFirstCustomAttribute<T>(this MethodInfo methodInfo, bool inherit)
        {
            return (T)methodInfo.GetCustomAttributes(typeof(T), inherit).FirstOrDefault();
        }
    }
}
