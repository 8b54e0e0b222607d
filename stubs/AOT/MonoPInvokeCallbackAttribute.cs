// Stand-in for AOT.MonoPInvokeCallbackAttribute (Unity's IL2CPP marker for native callbacks): a plain attribute.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
