// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (there is no Java VM): each call goes to the stand-in for that Java class in stubs/Android/.
using System;
using System.Globalization;
using JavaStandIns;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly JavaClass java;

        internal AndroidJavaObject(JavaClass java)
        {
            this.java = java;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            java.Call(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return As<T>(java.Call(methodName, args));
        }

        public T GetStatic<T>(string fieldName)
        {
            return As<T>(java.Get(fieldName));
        }

        public override string ToString()
        {
            return java.Name;
        }

        private static T As<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            return value is T t ? t : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(JavaClass.For(className))
        {
        }
    }
}
