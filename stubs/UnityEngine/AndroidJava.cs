// Stand-in for Unity's AndroidJavaClass and AndroidJavaObject (the engine is not on this machine).
// As in Unity off Android, there is no Java VM: creating one throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new Exception("JNI: no Java VM on this platform (" + className + ")");
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            throw new Exception("JNI: no Java VM on this platform");
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            throw new Exception("JNI: no Java VM on this platform");
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
