using System;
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
}
