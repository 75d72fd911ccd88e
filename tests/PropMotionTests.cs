/*
 * Checks that MovingObject swings back and forth about its start along x only, and that
 * PositionLocker keeps a child at its parent's position whatever local offset it is given.
 */
using UnityEngine;
using Xunit;

public class PropMotionTests : GameTest
{
    [Fact]
    public void MovingObjectPingPongsAroundItsStartAndPositionLockerPins()
    {
        MovingObject mover = EngineHost.Build<MovingObject>("Platform", m => m.transform.position = new Vector3(2f, 5f, 0f));
        float maxX = float.MinValue, minX = float.MaxValue;
        // 600 steps of 1/60 second simulate ten seconds, enough to record both turning points.
        for (int i = 0; i < 60 * 10; i++)
        {
            EngineHost.Step(1f / 60f);
            maxX = Mathf.Max(maxX, mover.transform.position.x);
            minX = Mathf.Min(minX, mover.transform.position.x);
        }
        // From a start x of 2 the platform reaches about 3 and about 1, one unit either way, while
        // y stays at 5.
        Assert.InRange(maxX, 3f, 3.1f);
        Assert.InRange(minX, 0.9f, 1f);
        Assert.Equal(5f, mover.transform.position.y);

        PositionLocker locker = EngineHost.Build<PositionLocker>("Pinned");
        locker.transform.SetParent(mover.transform);
        // The locker is given a local offset of (4, 4). After one step it must still sit on the
        // platform's position.
        locker.transform.localPosition = new Vector3(4f, 4f, 0f);
        EngineHost.Step();
        Assert.Equal(mover.transform.position, locker.transform.position);
    }
}
