/*
 * Exercises the framework's core services under a simulated Unity host: frame-driven timers,
 * timers tied to an owner or a window, state machines registered by attribute, the event bus keyed
 * by name and argument type, and the queue that carries work from other threads to the main
 * thread. The RecordingState subclasses append each enter, update and exit to one shared static
 * list. The state tests clear that list first and then compare it whole, so the exact order of
 * hook calls is what they check. Frames advance only through explicit UnityHost calls, and each
 * assertion follows the frames that should have produced its result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Easy.Framework;
using UnityEngine;
using Xunit;

public class TestStateAttribute : Attribute { }

public abstract class RecordingState : BaseState
{
    /// <summary>
    /// Shared by every subclass and cleared only by the tests themselves. A null argument
    /// concatenates as an empty string, which gives entries such as "enter RunState " with a
    /// trailing space.
    /// </summary>
    public static readonly List<string> Calls = new List<string>();
    protected override void OnEnter(object param = null) { Calls.Add("enter " + Name + " " + param); }
    protected override void OnUpdate(float deltaTime) { Calls.Add("update " + Name + " " + deltaTime); }
    protected override void OnExit() { Calls.Add("exit " + Name); }
}

[TestState] public class IdleState : RecordingState { }
[TestState] public class RunState : RecordingState { }
[GameState] public class MenuState : RecordingState { }
[GameState] public class BattleState : RecordingState { }

public class CoreTests : World
{
    [Fact]
    public void LoopingTimer_KeepsItsOriginalGrid()
    {
        var fired = new List<float>();
        FTimer.AddTimer(1f, true, () => fired.Add(Time.time));
        // Each frame lasts 0.45 s. The timer is due at 1, 2, 3 and 4, and it fires on the first
        // frame at or past each: 1.35 (3×0.45), then 2.25, 3.15 and 4.05. If the next due time
        // were counted from the late firing instead, the second firing would be due at 2.35 and
        // land at 2.70.
        UnityHost.RunUntil(() => Time.time >= 4f, 100, 0.45f);
        // Rounded to two places because frame times summed as floats are not exact.
        Assert.Equal(new[] { 1.35f, 2.25f, 3.15f, 4.05f }, fired.ConvertAll(t => (float)Math.Round(t, 2)));
    }

    [Fact]
    public void NewTimers_FirstTickOnTheNextFrame_RemoveStopsOne_AndAddTimerDRepeatsWhileTrue()
    {
        UnityHost.Frame();
        int once = 0, removed = 0, repeats = 0;
        FTimer.AddTimer(0f, () => once++);
        int id = FTimer.AddTimer(0f, () => removed++);
        // The callback returns true after the first and second calls and false on the third, so
        // the repeating timer stops with repeats at 3.
        FTimer.AddTimerD(0.1f, () => ++repeats < 3);
        FTimer.Remove(id);
        // A zero-delay timer does not fire on the first frame after it is added, only on the
        // second.
        UnityHost.Frame();
        Assert.Equal(0, once);
        UnityHost.Frame();
        Assert.Equal(1, once);
        // Sixty more frames show that the one-shot timer fired only once and that the removed
        // timer never fired.
        UnityHost.RunUntil(() => false, 60);
        Assert.Equal(1, once);
        Assert.Equal(0, removed);
        Assert.Equal(3, repeats);
    }

    [Fact]
    public void EasyTimerEx_SkipsTheCallbackOnceItsOwnerIsDestroyedOrItsWindowClosed()
    {
        int fired = 0;
        var owner = new GameObject("owner").AddComponent<GameNetStateComponent>();
        owner.AddTimerEx(0.1f, () => fired++);
        // The first owner is destroyed and the window is closed before either 0.1 s delay passes.
        // Only the live owner's callback may still add to fired, so the expected total is 10.
        UnityEngine.Object.Destroy(owner.gameObject);
        WindowManager.Instance.OpenWindow(WindowName.HelloworldWindow);
        HelloworldWindow.Instance.AddTimerEx(0.1f, () => fired++);
        WindowManager.Instance.CloseWindow(WindowName.HelloworldWindow, true);
        var live = new GameObject("live").AddComponent<GameNetStateComponent>();
        live.AddTimerEx(0.1f, () => fired += 10);
        UnityHost.RunUntil(() => Time.time > 1f);
        Assert.Equal(10, fired);
    }

    [Fact]
    public void StateMachine_EntersExitsAndUpdatesTheRegisteredStates()
    {
        RecordingState.Calls.Clear();
        var machine = new StateMachine(new GameObject("hero"));
        // Only classes marked with TestStateAttribute are registered, so IdleState and RunState
        // exist here but the GameState classes do not.
        machine.RegisterStateByAttributes<TestStateAttribute>(typeof(TestStateAttribute).Assembly);
        machine.ChangeState("IdleState", 7);
        UnityHost.Frame(0.5f);
        machine.ChangeState("RunState");
        // An unknown state name changes nothing: RunState stays current and no exit or enter is
        // recorded.
        machine.ChangeState("NoSuchState");
        Assert.True(machine.IsCurrentState("RunState"));
        Assert.Equal(new[] { "enter IdleState 7", "update IdleState 0.5", "exit IdleState", "enter RunState " }, RecordingState.Calls);
    }

    [Fact]
    public void GameStateManager_RunsTheGameStatesAndRecordsThePreviousOne()
    {
        RecordingState.Calls.Clear();
        // The manager's states are reached by name. IdleState, marked only as a test state, is
        // expected not to be current here.
        GameStateManager.Instance.ChangeState("MenuState");
        GameStateManager.Instance.ChangeState("BattleState", "boss");
        Assert.Equal("MenuState", GameStateManager.Instance.PreviousState);
        Assert.True(GameStateManager.Instance.IsCurrentState("BattleState"));
        Assert.False(GameStateManager.Instance.IsCurrentState("IdleState"));
        // The update goes only to BattleState, the current state, with the frame's 0.25 s delta.
        UnityHost.Frame(0.25f);
        Assert.Equal(new[] { "enter MenuState ", "exit MenuState", "enter BattleState boss", "update BattleState 0.25" }, RecordingState.Calls);
    }

    [Fact]
    public void EventBus_SendsToTheHandlersOfTheNameAndArgumentType_UntilRemoved()
    {
        var got = new List<string>();
        Action plain = () => got.Add("plain");
        Action<string> text = s => got.Add("text " + s);
        // Under the name E, one handler takes no argument and one takes a string.
        EventBus.Instance.AddEventHandler("E", plain);
        EventBus.Instance.AddEventHandler("E", text);
        EventBus.Instance.BroadCastEvent("E");
        EventBus.Instance.BroadCastEvent("E", "a");
        // No handler for E takes an int, so this broadcast calls nothing. Likewise, nothing is
        // registered under Nobody.
        EventBus.Instance.BroadCastEvent("E", 5);
        EventBus.Instance.BroadCastEvent("Nobody", "x");
        EventBus.Instance.RemoveEventHandler("E", plain);
        EventBus.Instance.RemoveEventHandler("E", text);
        // After both removals these broadcasts reach nobody, so got keeps only its first two
        // entries.
        EventBus.Instance.BroadCastEvent("E");
        EventBus.Instance.BroadCastEvent("E", "b");
        Assert.Equal(new[] { "plain", "text a" }, got);
    }

    [Fact]
    public void MainThreadManager_RunsWhatOtherThreadsPost_InOrder_OnTheNextUpdate()
    {
        var got = new List<int>();
        var threads = new List<Thread>();
        for (int t = 0; t < 4; t++)
        {
            // Thread t posts the values t*1000 to t*1000+999 in rising order, so each value's
            // thread can be recovered as v/1000.
            int from = t * 1000;
            var th = new Thread(() => { for (int i = 0; i < 1000; i++) { int v = from + i; MainThreadManager.Instance.Post(o => got.Add((int)o), v); } });
            threads.Add(th);
        }
        MainThreadManager.Instance.Update();
        threads.ForEach(th => th.Start());
        while (threads.Exists(th => th.IsAlive)) MainThreadManager.Instance.Update();
        // This last drain runs items posted between the loop's final Update and the threads
        // finishing.
        MainThreadManager.Instance.Update();
        Assert.Equal(4000, got.Count);
        for (int t = 0; t < 4; t++)
        {
            // Only the order within one thread's values is checked, because posts from different
            // threads may interleave.
            var mine = got.FindAll(v => v / 1000 == t);
            for (int i = 1; i < mine.Count; i++) Assert.True(mine[i] > mine[i - 1]);
        }
    }
}
