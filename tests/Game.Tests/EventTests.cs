/*
 * Tests the event system on its own, without the game fixture. Each test builds a new EventCenter
 * on the game clock, registers test event types and steps frames by hand. TestAddEvent sums two of
 * its parameters and finishes at once; TestWaitEvent waits a second and counts its time-outs.
 * RunFrames advances the engine and the event center by the same step each frame.
 */
using System;
using Logic;
using UnityEngine;
using Xunit;

// Events made by name through their factories, timers on the game clock, pooled events.
public class EventTests
{
    public class TestAddEvent : CEvent
    {
        public int mResult;

        public override bool _DoEvent()
        {
            // With A set to 2 and B to 3 the result is 5; Finish marks the event done before
            // DoEvent returns true.
            mResult = (int)get("A") + (int)get("B");
            Finish();
            return true;
        }
    }

    public class TestWaitEvent : CEvent
    {
        public int mOverCount;

        public override bool _DoEvent()
        {
            // The result of starting a one-second wait becomes the result of DoEvent.
            return WaitTime(1.0f);
        }

        public override void _OnTimeOver()
        {
            ++mOverCount;
        }
    }

    static EventCenter NewEventCenter()
    {
        // Set as Self because the static calls (Start, WaitAction, WaitUpdate) reach the instance
        // through it; the pool test registers on the instance and then starts through the static
        // call.
        EventCenter.Self = new EventCenter();
        // GameTimeManager is internal to the game: the clock that DataCenter.StartInitGame sets
        Type gameTime = typeof(EventCenter).Assembly.GetType("GameTimeManager");
        // The true argument lets Activator reach the non-public constructor of the internal type.
        EventCenter.Self.InitSetTimeManager((TimeEventManager)Activator.CreateInstance(gameTime, true));
        return EventCenter.Self;
    }

    static void RunFrames(int count, float dt)
    {
        for (int i = 0; i < count; ++i)
        {
            EngineHost.RunFrame(dt);
            EventCenter.Self.Process(dt);
        }
    }

    [Fact]
    public void EventRegisteredByNameIsMadeByItsFactoryAndRuns()
    {
        NewEventCenter();
        EventCenter.StaticRegister("TestAddEvent", new DefineFactory<TestAddEvent>());

        tEvent evt = EventCenter.Start("TestAddEvent");
        evt["A"] = 2;
        evt.set("B", 3);

        Assert.IsType<TestAddEvent>(evt);
        Assert.Equal("TestAddEvent", evt.GetEventName());
        Assert.True(evt.DoEvent());
        Assert.Equal(5, ((TestAddEvent)evt).mResult);
        Assert.True(evt.GetFinished());
        // A name that was never registered gives null.
        Assert.Null(EventCenter.Start("NoSuchEvent"));
    }

    [Fact]
    public void TimerFiresOnceItsTimeHasPassedOnTheGameClock()
    {
        NewEventCenter().RegisterEvent("TestWaitEvent", new DefineFactory<TestWaitEvent>());
        TestWaitEvent evt = (TestWaitEvent)EventCenter.Start("TestWaitEvent");
        evt.DoEvent();

        // 9 frames of 0.1 make 0.9 s, still under the 1 s wait; 2 more reach 1.1 s and it fires
        // once; 20 more frames do not fire it again.
        RunFrames(9, 0.1f);
        Assert.Equal(0, evt.mOverCount);
        RunFrames(2, 0.1f);
        Assert.Equal(1, evt.mOverCount);
        RunFrames(20, 0.1f);
        Assert.Equal(1, evt.mOverCount);

        evt.WaitTime(0.5f);
        // A new 0.5 s wait followed by Finish: 1 s later the count is still 1, so a finished
        // event's timer does not fire.
        evt.Finish();
        RunFrames(10, 0.1f);
        Assert.Equal(1, evt.mOverCount);
    }

    int mUpdateCount;

    /// <summary>
    /// WaitUpdate calls this by name with step 1; it returns true while the count is under 3, and
    /// false at 3 ends the updates.
    /// </summary>
    bool CountTo3(object step)
    {
        mUpdateCount += (int)step;
        return mUpdateCount < 3;
    }

    [Fact]
    public void WaitActionAndWaitUpdateCallTheirFunction()
    {
        NewEventCenter();
        bool done = false;
        tEvent wait = EventCenter.WaitAction(() => done = true, 0.35f);
        tEvent update = EventCenter.WaitUpdate(this, "CountTo3", 1, 0.2f);

        // After 0.3 s the 0.35 s action has not run, and the 0.2 s update has run once; 1 s more
        // runs the action and brings the count to 3.
        RunFrames(3, 0.1f);
        Assert.False(done);
        Assert.Equal(1, mUpdateCount);
        RunFrames(10, 0.1f);
        Assert.True(done && wait.GetFinished());
        Assert.Equal(3, mUpdateCount);
        Assert.True(update.GetFinished());
    }

    [Fact]
    public void PooledEventComesBackForReuse()
    {
        // Free returns the event to the pool and the next Start hands back the same object, reset:
        // not finished and A empty. A Start made while that one is out gives a new object.
        NewEventCenter().RegisterEvent("TestPoolEvent", new DefineEventPoolFactory<TestAddEvent>());
        tEvent first = EventCenter.Start("TestPoolEvent");
        first.set("A", 1);
        first.DoEvent();
        first.Free();

        tEvent second = EventCenter.Start("TestPoolEvent");
        Assert.Same(first, second);
        Assert.False(second.GetFinished());
        Assert.True(second.get("A").Empty());
        Assert.NotSame(second, EventCenter.Start("TestPoolEvent"));
    }
}
