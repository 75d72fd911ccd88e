using System;
using System.Reflection;
using UnityEngine;

/// <summary>Every test starts from a reset engine stand-in: no objects, scenes, PlayerPrefs or files from another test.</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineHost.Echo = false;
        EngineHost.Reset();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
    }

    /// <summary>A designer's value in a serialized field (private or inherited too), set as the inspector would.</summary>
    internal static void Set(object target, string name, object value)
    {
        Field(target.GetType(), name).SetValue(target, value);
    }

    internal static T Get<T>(object target, string name)
    {
        return (T)Field(target.GetType(), name).GetValue(target);
    }

    static FieldInfo Field(Type type, string name)
    {
        FieldInfo f = null;
        for (; f == null && type != null; type = type.BaseType)
            f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        return f;
    }
}
