// Stand-in for UnityEngine's script attributes (the engine is not rebuilt): markers only; SerializeField and RequireComponent are read by the stand-in engine.
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>
    /// Derives straight from Attribute, not from PropertyAttribute as in Unity.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type[] types;

        public RequireComponent(Type type)
        {
            types = new[] { type };
        }

        public RequireComponent(Type type, Type type2)
        {
            types = new[] { type, type2 };
        }

        public RequireComponent(Type type, Type type2, Type type3)
        {
            types = new[] { type, type2, type3 };
        }
    }

    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public sealed class AddComponentMenuAttribute : Attribute
    {
        /// <summary>
        /// Ignores the menu name and order, which Unity keeps in componentMenu and componentOrder.
        /// </summary>
        public AddComponentMenuAttribute(string menuName)
        {
        }

        public AddComponentMenuAttribute(string menuName, int order)
        {
        }
    }
}
