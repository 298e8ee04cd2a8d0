// Stand-in for the engine's Java bridge (AndroidJavaClass, AndroidJavaObject). No Java runs here: a call or
// field read answers the type's default value, and an object reference a handle that answers the same way,
// so a chain of calls (AdvertisingID.Init) reaches its end with a null string.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string javaName;

        internal AndroidJavaObject(string javaName) { this.javaName = javaName; }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public void Dispose() { }

        T Answer<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(javaName + "." + member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
