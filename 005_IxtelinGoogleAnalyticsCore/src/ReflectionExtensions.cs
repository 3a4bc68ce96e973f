/*
 * Typed wrapper over MethodInfo.CreateDelegate; a null target binds a static method, and casting
 * through object permits any TDelegate.
 */
using System.Reflection;

namespace Ixtelin.GoogleAnalytics.Core
{
    internal static class ReflectionExtensions
    {
        public static TDelegate CreateDelegate<TDelegate>(this MethodInfo mi, object target = null)
        {
            return (TDelegate)(object)mi.CreateDelegate(typeof(TDelegate), target);
        }
    }
}
