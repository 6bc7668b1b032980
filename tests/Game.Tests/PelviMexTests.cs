/*
 * Tests PelviMex by building a pony whose Animator controller holds an idle clip, two half-second
 * clips and one runtime slot, advancing frames and asking which state plays. A Recorder registered
 * as an observer logs each notification as its key plus the notification's second argument. This
 * lets the first test compare the whole ordered event stream. Pony keeps the object inactive while
 * it adds components, so DefaultAnimations is already set when PelviMex wakes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.CyteTec;
using UnityEngine;
using Xunit;

public class PelviMexTests : GameTest
{
  class Recorder : SubjectObserver
  {
    public readonly List<string> Heard = new List<string>();
    public override void OnNotify(ISubject subject, object args)
    {
      // The cast throws if args is not an sNotification; args[1] is expected to hold the clip
      // name, giving entries such as "ON_PLAY_ANIMATION Jump".
      sNotification n = (sNotification)args;
      Heard.Add(n.Key + " " + n.args[1]);
    }
  }

  /// <summary>A clip as the controller asset holds it, with its end event.</summary>
  static AnimationClip Clip(string name, float length)
  {
    AnimationClip clip = new AnimationClip { name = name, length = length };
    // The event sits at the clip's last moment, so it fires when the clip finishes; this drives
    // the ended notifications and the return to idle.
    clip.AddEvent(new AnimationEvent { functionName = PelviMex.ON_ANIMATION_END_CALLBACK_NAME, time = length });
    return clip;
  }

  /// <summary>A pony whose PelviMex idles on "Idle"; the controller also has "Jump", "Wave" and one runtime slot.</summary>
  static PelviMex Pony(Recorder recorder)
  {
    AnimationClip idle = Clip("Idle", 1f);
    GameObject go = new GameObject("Pony");
    go.SetActive(false);
    // Setting speedMultiplierParameter to SPEED_PARAMETER_ID lets the SPEED parameter in the
    // runtime-clip test scale playback.
    go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Pony", idle, Clip("Jump", 0.5f), Clip("Wave", 0.5f), Clip("Custom000", 1f))
    {
      speedMultiplierParameter = PelviMex.SPEED_PARAMETER_ID
    };
    PelviMex pelviMex = go.AddComponent<PelviMex>();
    pelviMex.DefaultAnimations = new[] { idle };
    go.SetActive(true);
    // The recorder is registered only after activation, so Idle's first start is not heard and the
    // expected log opens with its end.
    pelviMex.RegisterObserver(recorder);
    return pelviMex;
  }

  [Fact]
  public void PlaysQueuesReturnsToIdleAndTellsObserversInOrder()
  {
    Recorder recorder = new GameObject("Recorder").AddComponent<Recorder>();
    PelviMex pelviMex = Pony(recorder);
    Frames(40);
    Assert.True(pelviMex.IsPlaying("Idle"));

    pelviMex.Play("Jump");
    // With QUEUE set, Wave waits for Jump to end instead of replacing it.
    pelviMex.Play("Wave", new Hashtable { { PelviMex.eAnimationParameters.QUEUE, true } });
    Frames(5);
    Assert.True(pelviMex.IsPlaying("Jump"));
    Frames(40);
    Assert.True(pelviMex.IsPlaying("Idle"));
    // Destroying the object is expected to report ON_ANIMATION_DESTROYED with the clip then
    // playing, which is Idle.
    UnityEngine.Object.Destroy(pelviMex.gameObject);
    Frames(1);

    Assert.Equal(new[]
    {
      "ON_ANIMATION_ENDED Idle", "ON_PLAY_ANIMATION Jump", "ON_ANIMATION_ENDED Jump", "ON_PLAY_ANIMATION Wave",
      "ON_ANIMATION_ENDED Wave", "ON_PLAY_ANIMATION Idle", "ON_ANIMATION_ENDED Idle", "ON_ANIMATION_DESTROYED Idle"
    }, recorder.Heard);
  }

  [Fact]
  public void QueuedClipCutsInOnTheIdleButWaitsForARunningClip()
  {
    PelviMex pelviMex = Pony(new GameObject("Recorder").AddComponent<Recorder>());
    Frames(40);
    // A queued clip does not wait for the idle to finish: Jump is playing two frames later.
    pelviMex.Play("Jump", new Hashtable { { PelviMex.eAnimationParameters.QUEUE, true } });
    Frames(2);
    Assert.True(pelviMex.IsPlaying("Jump"));
    Frames(5);
    // Jump is still running here, so the queued Wave starts only after Jump ends.
    pelviMex.Play("Wave", new Hashtable { { PelviMex.eAnimationParameters.QUEUE, true } });
    Frames(2);
    Assert.True(pelviMex.IsPlaying("Jump"));
    Frames(15);
    Assert.True(pelviMex.IsPlaying("Wave"));
  }

  [Fact]
  public void RuntimeClipPlaysInACustomSlotAtItsSpeedAndHoldsWhilePaused()
  {
    Recorder recorder = new GameObject("Recorder").AddComponent<Recorder>();
    PelviMex pelviMex = Pony(recorder);
    string ended = null;
    // The clip plays in the "Custom000" slot, so IsPlaying and the end callback use the slot name,
    // not "Dance".
    pelviMex.PlayAnimationClip(new AnimationClip { name = "Dance", length = 2f }, new Hashtable
    {
      { PelviMex.eAnimationParameters.SPEED, 2f },
      { PelviMex.eAnimationParameters.CLIP_ENDED_CALLBACK, (Action<string>)(name => ended = name) }
    });
    Frames(10);
    Assert.True(pelviMex.IsPlaying("Custom000"));
    // While paused, 40 frames pass without the end callback firing.
    pelviMex.PauseAnimation();
    Frames(40);
    Assert.Null(ended);
    pelviMex.ResumeAnimation();
    Frames(25);

    Assert.Equal("Custom000", ended);
    Assert.True(pelviMex.IsPlaying("Idle"));
    // A clip given with no parameters is still known only by its slot, so HasAnimation("Bow") is
    // false.
    pelviMex.PlayAnimationClip(new AnimationClip { name = "Bow", length = 1f });
    Assert.False(pelviMex.HasAnimation("Bow"));
  }
}
