using System;
using System.Collections.Generic;
using System.Reflection;
using TelraTia.GUIControl;
using UnityEngine;
using Xunit;

/// <summary>
/// F9: HintManager plays hints from its pool after their start delay and runs the callbacks.
/// </summary>
public class HintTests : GameTest
{
  /// <summary>Puts a hint in the manager's pool, as loading its prefab from Prefabs/Common/Hints would.</summary>
  static T Pool<T>() where T : Hint
  {
    var pool = (Dictionary<Type, List<Hint>>)typeof(HintManager).GetField("m_Hints", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(HintManager.Instance);
    T hint = new GameObject(typeof(T).Name).AddComponent<T>();
    pool[typeof(T)] = new List<Hint> { hint };
    return hint;
  }

  [Fact]
  public void RippleWithoutPrefabCallsBackAfterItsStartDelay()
  {
    int done = 0;
    HintManager.Instance.PlayTapHoldHint("TAP", Vector3.zero, 1, 1f, () => done++);
    Assert.Equal(1, done);

    HintManager.Instance.PlayRippleHint("RIPPLE", Vector3.zero, 1, 5f, () => done++, startDelay: 1f);
    Frames(20);
    Assert.Equal(1, done);
    Frames(15);
    Assert.Equal(2, done);
  }

  [Fact]
  public void StoppingADelayedRippleDropsItsStartAndRunsThePendingCallback()
  {
    RippleHint ripple = Pool<RippleHint>();
    int done = 0;
    HintManager.Instance.PlayRippleHint("RIPPLE", Vector3.zero, 0, 1f, () => done++, startDelay: 1f);
    HintManager.Instance.StopHint("RIPPLE");
    Frames(40);
    Assert.Equal(1, done);
    Assert.False(ripple.IsPlayingHint);
  }

  [Fact]
  public void PooledRipplePlaysItsRepetitionsThenCallsBack()
  {
    RippleHint ripple = Pool<RippleHint>();
    int done = 0;
    HintManager.Instance.PlayRippleHint("RIPPLE", new Vector3(1, 2, 3), 2, 1f, () => done++, zDepth: -5f);
    Frames(2);
    Assert.True(ripple.IsPlayingHint);
    Assert.Equal(new Vector3(1, 2, -5), ripple.transform.position);
    Frames(50);
    Assert.Equal(0, done);
    Frames(20);
    Assert.Equal(1, done);
    Assert.False(ripple.IsPlayingHint);
  }

  [Fact]
  public void CircleWithNoDelayHoldsUntilStoppedThenOpensAndCallsBack()
  {
    CircleHint circle = Pool<CircleHint>();
    var calls = new List<string>();
    HintManager.Instance.PlayCircleHint("CIRCLE", Vector3.zero, 50f, onHintDone: () => calls.Add("out"), onFirstCircleClosed: () => calls.Add("in"));
    Frames(60);
    Assert.Equal(new[] { "in" }, calls);
    Assert.Equal(50f, circle.Radius);

    HintManager.Instance.StopHint("CIRCLE");
    Frames(40);
    Assert.Equal(new[] { "in", "out" }, calls);
    Assert.False(circle.IsPlayingHint);
  }

  [Fact]
  public void StopAllHintsStopsPlayingHintsAndRunsThePendingCallbackOnce()
  {
    DragHint drag = Pool<DragHint>();
    int done = 0;
    HintManager.Instance.PlayDragHint("DRAG", Vector3.zero, Vector3.one, 0, 1f, () => done++);
    Frames(5);
    HintManager.Instance.StopAllHints();
    Assert.False(drag.IsPlayingHint);
    Assert.Equal(1, done);
    Frames(60);
    Assert.Equal(1, done);
  }
}
