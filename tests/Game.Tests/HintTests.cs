/*
 * Checks HintManager's ripple, circle and drag hints: when the hint object is made, how long it
 * plays, and that its done callback runs exactly once. That holds whether the hint ends by itself,
 * is stopped early or is stopped with all the others. Hints are looked up under the manager,
 * inactive ones included, so a finished hint is still there to inspect.
 */
using System.Collections.Generic;
using TelraTia.GUIControl;
using UnityEngine;
using Xunit;

/// <summary>
/// F9: HintManager plays hints made from their prefabs (Prefabs/Common/Hints) after their start delay and runs the callbacks.
/// </summary>
public class HintTests : GameTest
{
  /// <summary>The hint the manager has made from its prefab, if any (it keeps them under itself).</summary>
  static T Made<T>() where T : Hint { return HintManager.Instance.GetComponentInChildren<T>(true); }

  [Fact]
  public void RippleIsMadeFromItsPrefabAfterItsStartDelayAndCallsBack()
  {
    int done = 0;
    HintManager.Instance.PlayRippleHint("RIPPLE", Vector3.zero, 1, 5f, () => done++, startDelay: 1f);
    // Twenty frames fall short of the 1 s start delay, so nothing has been made yet, while
    // thirty-five frames pass it.
    Frames(20);
    Assert.Null(Made<RippleHint>());
    Frames(15);
    Assert.True(Made<RippleHint>().IsPlayingHint);
    Frames(15);
    Assert.Equal(1, done);
    Assert.False(Made<RippleHint>().IsPlayingHint);
  }

  [Fact]
  public void StoppingADelayedRippleDropsItsStartAndRunsThePendingCallback()
  {
    int done = 0;
    HintManager.Instance.PlayRippleHint("RIPPLE", Vector3.zero, 0, 1f, () => done++, startDelay: 1f);
    // Stopping before the delay ends drops the start and still runs the callback, once.
    HintManager.Instance.StopHint("RIPPLE");
    Frames(40);
    Assert.Equal(1, done);
    Assert.Null(Made<RippleHint>());
  }

  [Fact]
  public void RipplePlaysItsRepetitionsThenCallsBack()
  {
    int done = 0;
    HintManager.Instance.PlayRippleHint("RIPPLE", new Vector3(1, 2, 3), 2, 1f, () => done++, zDepth: -5f);
    Frames(2);
    RippleHint ripple = Made<RippleHint>();
    Assert.True(ripple.IsPlayingHint);
    // zDepth replaces the given z, so (1, 2, 3) is placed at (1, 2, -5).
    Assert.Equal(new Vector3(1, 2, -5), ripple.transform.position);
    Frames(50);
    // The two repetitions are still running at 52 frames and are done by 72.
    Assert.Equal(0, done);
    Frames(20);
    Assert.Equal(1, done);
    Assert.False(ripple.IsPlayingHint);
  }

  [Fact]
  public void CircleWithNoDelayHoldsUntilStoppedThenOpensAndCallsBack()
  {
    var calls = new List<string>();
    // With no delay the circle is made at once, closes to radius 50 and calls onFirstCircleClosed,
    // then holds until it is stopped.
    HintManager.Instance.PlayCircleHint("CIRCLE", Vector3.zero, 50f, onHintDone: () => calls.Add("out"), onFirstCircleClosed: () => calls.Add("in"));
    CircleHint circle = Made<CircleHint>();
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
    int done = 0;
    HintManager.Instance.PlayDragHint("DRAG", Vector3.zero, Vector3.one, 0, 1f, () => done++);
    DragHint drag = Made<DragHint>();
    Frames(5);
    HintManager.Instance.StopAllHints();
    Assert.False(drag.IsPlayingHint);
    // StopAllHints runs the pending callback at once, and it never runs again.
    Assert.Equal(1, done);
    Frames(60);
    Assert.Equal(1, done);
  }
}
