// Stand-in for Unity's UnityEngine.AndroidJavaObject and AndroidJavaClass, the bridge to the
// Android device. There is no device here, so, as off Android, making one throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) => throw NoDevice(className);

        public void Call(string methodName, params object[] args) => throw NoDevice(methodName);

        public T Call<T>(string methodName, params object[] args) => throw NoDevice(methodName);

        public T GetStatic<T>(string fieldName) => throw NoDevice(fieldName);

        public void Dispose() { }

        internal static Exception NoDevice(string what) => new Exception("AndroidJavaObject: no Android device (" + what + ")");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
