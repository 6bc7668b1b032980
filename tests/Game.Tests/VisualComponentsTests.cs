/*
 * Drives the game's animation, layout, particle, audio and utility components on real GameObjects.
 * Private fields are wired by reflection, and objects are often kept inactive until they are wired
 * so that their start-up sees the values. Frames are pumped to advance anything time-based.
 * MainCamera sets the main camera's aspect, which the aspect-ratio components read. Expected
 * values are worked out from the inputs, such as bounds corners, aspect ratios and text widths, so
 * changing a component's rules means reworking these numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using PocketPonies.Utilities;
using UnityEngine;
using Xunit;

/// <summary>
/// The animation and layout components on their GameObjects (fields set as a scene would,
/// frames pumped), and the pure utilities.
/// </summary>
public class VisualComponentsTests : GameTest
{
  static void MainCamera(float aspect)
  {
    CameraManager.Instance.MainCamera.aspect = aspect;
  }

  [Fact]
  public void CurrencyFormatterShortensToUnits()
  {
    // 99999 is printed in full, while 150000 is shortened to thousands with a k.
    Assert.Equal("99999", CurrencyFormatter.GetPriceString(99999));
    Assert.Equal("150k", CurrencyFormatter.GetPriceString(150000));
    // Millions keep one decimal, truncated rather than rounded: 1999999 gives 1.9. 1050000 gives
    // 1.0, which is printed as 1M with no ".0".
    Assert.Equal("1.9M", CurrencyFormatter.GetPriceString(1999999));
    Assert.Equal("1M", CurrencyFormatter.GetPriceString(1050000));
    Assert.Equal("1.2M", CurrencyFormatter.GetPriceString(1200000));
    // 1500000000 is capped at 999M, and a negative price prints 0.
    Assert.Equal("999M", CurrencyFormatter.GetPriceString(1500000000));
    Assert.Equal("0", CurrencyFormatter.GetPriceString(-5));
  }

  [Fact]
  public void TransformBounceWaitsThenMovesThroughWaypointsAndReportsOnce()
  {
    GameObject item = new GameObject("Item");
    TransformBounce bounce = new GameObject("Bounce").AddComponent<TransformBounce>();
    bounce.ItemToMove = item;
    // Two linear 0.5-second legs: first to (10, 0, 0), then to (10, 5, 0).
    Wiring.AddTo(bounce, "m_BounceValues", Wiring.Make(typeof(TransformBounce), "BounceValue", "TimeToBounce", 0.5f, "Position", new Vector3(10, 0, 0), "Easing", InterpolateValue.EaseType.Linear));
    Wiring.AddTo(bounce, "m_BounceValues", Wiring.Make(typeof(TransformBounce), "BounceValue", "TimeToBounce", 0.5f, "Position", new Vector3(10, 5, 0), "Easing", InterpolateValue.EaseType.Linear));
    List<string> calls = new List<string>();

    // 0.2 is the delay before moving. The done callback comes first in the arguments and the start
    // callback second.
    bounce.StartBounce(0.2f, () => calls.Add("done"), () => calls.Add("start"));
    // Still inside the delay, so neither callback has run yet.
    Frames(3);
    Assert.Empty(calls);
    Frames(12);
    // The start callback has run once the delay ended, and the item is partway along the first
    // leg.
    Assert.Equal(new[] { "start" }, calls);
    Assert.InRange(item.transform.localPosition.x, 1f, 9.9f);
    // While paused, the item stays where it was no matter how many frames pass.
    PauseManager.Instance.Pause();
    Vector3 paused = item.transform.localPosition;
    Frames(30);
    Assert.Equal(paused, item.transform.localPosition);
    PauseManager.Instance.Resume();
    Frames(30);
    // Done fires once, at the last waypoint. TotalTime sums the legs, 0.5 + 0.5, without the 0.2
    // delay.
    Assert.Equal(new[] { "start", "done" }, calls);
    Assert.Equal(new Vector3(10, 5, 0), item.transform.localPosition);
    Assert.Equal(1f, bounce.TotalTime, 3);
  }

  [Fact]
  public void AlignToRendererPlacesAtTheAnchorOfTheBoundsOnStart()
  {
    MeshRenderer reference = new GameObject("Reference").AddComponent<MeshRenderer>();
    // Bounds centred at (1, 1, 0) with size (4, 2, 2) have their upper-right corner at x 3, y 2.
    reference.bounds = new Bounds(new Vector3(1, 1, 0), new Vector3(4, 2, 2));
    GameObject go = new GameObject("Aligned");
    // Kept inactive until the fields are wired, so its start-up sees them.
    go.SetActive(false);
    AlignToRenderer align = go.AddComponent<AlignToRenderer>();
    Wiring.Set(align, "m_AlignOnStart", true);
    Wiring.Set(align, "m_Reference", reference);
    Wiring.Set(align, "m_Anchor", Enum.Parse(typeof(AlignToRenderer).GetNestedType("ePosition", BindingFlags.NonPublic), "UPPER_RIGHT"));
    Wiring.Set(align, "m_HardOffset", new Vector3(1, 0, 0));
    go.SetActive(true);
    Frames(1);
    // The upper-right corner (3, 2) plus the hard offset (1, 0, 0) gives (4, 2, 0).
    Assert.Equal(new Vector3(4, 2, 0), go.transform.position);

    go.transform.localScale = new Vector3(2, 2, 2);
    // The new offset is applied at once and scaled by localScale 2: (3, 2) + (0, 2) = (3, 4).
    align.SetHardOffset(new Vector3(0, 1, 0));
    Assert.Equal(new Vector3(3, 4, 0), go.transform.position);
  }

  [Fact]
  public void AspectComponentsPickTheLargestRatioNotAboveTheCamera()
  {
    MainCamera(0.7f);
    GameObject target = new GameObject("Target");
    GameObject host = new GameObject("Host");
    host.SetActive(false);
    PositionByAspectRatio byPosition = host.AddComponent<PositionByAspectRatio>();
    // Entries are width:height: 1:2 = 0.5, 2:3 ≈ 0.667 and 3:4 = 0.75. At 0.7 the largest ratio
    // not above the camera is 2:3, which places the target at x 2.
    foreach (int[] r in new[] { new[] { 1, 2, 1 }, new[] { 2, 3, 2 }, new[] { 3, 4, 3 } })
    {
      // Each entry holds one GameObjectPosition for the shared target. It sits in a list of that
      // private nested type, created by reflection.
      object list = Wiring.Make(typeof(PositionByAspectRatio), "AspectRatioList", "AspectRatio", new Vector2Int(r[0], r[1]), "ObjectPositions", Activator.CreateInstance(typeof(List<>).MakeGenericType(typeof(PositionByAspectRatio).GetNestedType("GameObjectPosition", BindingFlags.NonPublic))));
      ((IList)list.GetType().GetField("ObjectPositions").GetValue(list)).Add(Wiring.Make(typeof(PositionByAspectRatio), "GameObjectPosition", "ObjectToScale", target, "Position", new Vector3(r[2], 0, 0)));
      Wiring.AddTo(byPosition, "m_AspectRatioLists", list);
    }
    host.SetActive(true);
    // The position is applied as the host is activated, with no frame pumped.
    Assert.Equal(new Vector3(2, 0, 0), target.transform.localPosition);

    // Narrower than every entry: the smallest.
    MainCamera(0.4f);
    // The clone starts up under the new aspect of 0.4 and moves the same target. That aspect is
    // below every entry, so it picks 1:2.
    UnityEngine.Object.Instantiate(host);
    Assert.Equal(new Vector3(1, 0, 0), target.transform.localPosition);

    // ScreenAspectData is a struct, so each element is boxed, set by reflection and copied back. A
    // reflective set on data[i] itself would change only a copy.
    ScaleByDeviceAspect.ScreenAspectData[] data = new ScaleByDeviceAspect.ScreenAspectData[2];
    for (int i = 0; i < 2; i++)
    {
      object boxed = data[i];
      Wiring.Set(boxed, "m_AspectRatio", i == 0 ? new Vector2(16, 9) : new Vector2(2, 1));
      Wiring.Set(boxed, "m_ScaleRatio", i == 0 ? 1f : 0.8f);
      data[i] = (ScaleByDeviceAspect.ScreenAspectData)boxed;
    }
    // 16:9 ≈ 1.78 scales by 1 and 2:1 = 2 scales by 0.8. 2.19 is above both, so 2:1 wins.
    MainCamera(2.19f);
    Assert.Equal(0.8f, ScaleByDeviceAspect.GetScaleRatio(data));
    // 1.5 is below both entries and gets 1.
    MainCamera(1.5f);
    Assert.Equal(1f, ScaleByDeviceAspect.GetScaleRatio(data));
    GameObject scaled = new GameObject("Scaled");
    scaled.SetActive(false);
    Wiring.Set(scaled.AddComponent<ScaleByDeviceAspect>(), "m_AspectDatas", data);
    MainCamera(2.19f);
    scaled.SetActive(true);
    Frames(1);
    // Only x and y take the ratio; z stays 1.
    Assert.Equal(new Vector3(0.8f, 0.8f, 1f), scaled.transform.localScale);
  }

  [Fact]
  public void MaskedShineSweepsAfterTheDelaySparklesAndReportsDone()
  {
    MaskedShineEffect shine = new GameObject("Shine").AddComponent<MaskedShineEffect>();
    MeshRenderer sprite = shine.gameObject.AddComponent<MeshRenderer>();
    sprite.sharedMaterial = new Material(Shader.Find("Standard"));
    sprite.bounds = new Bounds(Vector3.zero, new Vector3(240, 120, 0));
    ParticleSystem sparkle = new GameObject("Sparkle").AddComponent<ParticleSystem>();
    ParticleSystem.MainModule sparkleMain = sparkle.main;
    // The sparkle must not start on its own, so isPlaying reports only what the shine starts.
    sparkleMain.playOnAwake = false;
    Wiring.Set(shine, "m_Sparkle", sparkle);
    Wiring.Set(shine, "m_StartPos", new Vector3(-3, 0, 0));
    Wiring.Set(shine, "m_EndPos", new Vector3(3, 0, 0));
    Wiring.Set(shine, "m_MaskAnchor", shine.transform);
    shine.Initialize(false, false, 0f, false, true);
    Texture mask = sprite.material.GetTexture("_MaskTex"); // the pixels the sprite covers on the 1080x1920 screen
    Assert.Equal((240, 120), (mask.width, mask.height));
    int done = 0;

    // 0.1 is the delay before the sweep from m_StartPos to m_EndPos.
    shine.Play(true, 0.1f, () => done++);
    Frames(2);
    // Two frames in, the delay still holds the shine at its start.
    Assert.Equal(-3f, shine.transform.localPosition.x);
    Frames(17);
    Assert.InRange(shine.transform.localPosition.x, -2.9f, 0.9f);
    Assert.False(sparkle.isPlaying);
    Frames(14);
    // The sparkle starts only at the end of the sweep; by then the callback has run once and the
    // shine is at m_EndPos.
    Assert.True(sparkle.isPlaying);
    Assert.Equal(1, done);
    Assert.Equal(3f, shine.transform.localPosition.x);
    // Further frames do not repeat the callback.
    Frames(60);
    Assert.Equal(1, done);
  }

  [Fact]
  public void SteeredParticlesReachTheTargetAndReportEachAbsorbedThenAll()
  {
    SteeredParticles steered = new GameObject("Steered").AddComponent<SteeredParticles>();
    ParticleSystem system = steered.GetComponent<ParticleSystem>();
    ParticleSystem.MainModule main = system.main;
    // With play-on-awake and emission off, only Emit creates particles, so the count is exactly
    // what was emitted.
    main.playOnAwake = false;
    main.startLifetime = 1f;
    ParticleSystem.EmissionModule emission = system.emission;
    emission.enabled = false;
    List<string> calls = new List<string>();
    // The steering target is (5, 5, 0). The callbacks are, in order, first arrival, each particle
    // absorbed, and all absorbed.
    steered.Initialize(new Vector3(5, 5, 0), false, p => calls.Add("first"), p => calls.Add("one"), p => calls.Add("all"));

    steered.Emit(Vector3.zero, 3);
    Assert.True(steered.IsPlayingEffect);
    Frames(25);
    ParticleSystem.Particle[] particles = new ParticleSystem.Particle[3];
    Assert.Equal(3, system.GetParticles(particles));
    Assert.All(particles, particle => Assert.True(Vector3.Distance(particle.position, new Vector3(5, 5, 0)) < 0.05f)); // on the target, not past it
    Assert.Empty(calls);
    Frames(10);
    // The callbacks come only after the particles arrive: first once, then one per particle, then
    // all.
    Assert.Equal(new[] { "first", "one", "one", "one", "all" }, calls);
    Assert.False(steered.IsPlayingEffect);

    // a second emission while the first's particles still fly steers them all with no error
    List<string> errors = new List<string>();
    // Exceptions thrown while frames run are collected from the log so the test can check for
    // them.
    Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text); };
    Application.logMessageReceived += onLog;
    calls.Clear();
    steered.Emit(Vector3.zero, 3);
    Frames(5);
    // The second Emit comes while the first three particles are still in flight.
    steered.Emit(Vector3.zero, 1);
    Frames(40);
    // Unsubscribed before asserting so the handler does not outlive the test.
    Application.logMessageReceived -= onLog;
    Assert.Empty(errors);
    Assert.Equal("all", calls[calls.Count - 1]);
    Assert.False(steered.IsPlayingEffect);
  }

  [Fact]
  public void SimulatedStereoDelaysTheOddChannelByOneBuffer()
  {
    SimulatedStereoAudio stereo = new GameObject("Audio").AddComponent<SimulatedStereoAudio>();
    MethodInfo read = typeof(SimulatedStereoAudio).GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.NonPublic);
    float[] first = { 1, 2, 3, 4 };
    float[] second = { 5, 6, 7, 8 };
    // Two-channel interleaved buffers: even indices belong to one channel and odd indices to the
    // other.
    read.Invoke(stereo, new object[] { first, 2 });
    read.Invoke(stereo, new object[] { second, 2 });
    Assert.Equal(new float[] { 1, 2, 3, 4 }, first);
    // The first buffer passes unchanged. In the second, 5 and 7 pass through and the odd-index
    // samples come out as 0.
    Assert.Equal(new float[] { 5, 0, 7, 0 }, second);
  }

  [Fact]
  public void InterpolationRatioEasesBetweenItsEndPoints()
  {
    // Quad ease in-out from 2 to 10: t 0 gives 2, t 0.5 gives the midpoint 6, and t 1.5 is held at
    // 10.
    Assert.Equal(2f, InterpolationAnimation.GetInterpolationRatio(2, 10, 0, InterpolationAnimation.EaseInOutType.Quad));
    Assert.Equal(6f, InterpolationAnimation.GetInterpolationRatio(2, 10, 0.5f, InterpolationAnimation.EaseInOutType.Quad), 4);
    Assert.Equal(10f, InterpolationAnimation.GetInterpolationRatio(2, 10, 1.5f, InterpolationAnimation.EaseInOutType.Quad), 4);
    // In the first half the curve is 2t²: 2 × 0.125² = 0.03125, and 2 + 8 × 0.03125 = 2.25.
    Assert.Equal(2.25f, InterpolationAnimation.GetInterpolationRatio(2, 10, 0.125f, InterpolationAnimation.EaseInOutType.Quad), 4);
  }

  [Fact]
  public void TransformUtilitiesFindByName()
  {
    Transform root = new GameObject("Root").transform;
    Transform a = new GameObject("Mane_child").transform;
    Transform b = new GameObject(" Tail ").transform;
    Transform c = new GameObject("tail_child").transform;
    // Tree: Root holds Mane_child, which holds " Tail ", and Root also holds tail_child.
    a.parent = root; b.parent = a; c.parent = root;

    List<Transform> children = new List<Transform>();
    // " Tail " also contains "ail", but it lies under Mane_child and is not returned.
    TransformUtilities.FindChildByName(root, ref children, "ail");
    Assert.Equal(new[] { c }, children);

    Transform found = null;
    // found is reused across calls; each call overwrites it.
    TransformUtilities.FindTransformContainingName("Tail", root, ref found, true);
    Assert.Same(b, found);
    TransformUtilities.FindTransformContainingName("tail", root, ref found, false, true);
    Assert.Same(c, found);

    List<Transform> all = null;
    // With no match the list stays null rather than becoming empty.
    TransformUtilities.FindAllTransformsContainingName("Nothing", root, ref all);
    Assert.Null(all);
    // Both names match "TAIL" whatever the case. b, reached through Mane_child, comes before c.
    TransformUtilities.FindAllTransformsContainingName("TAIL", root, ref all, false, true);
    Assert.Equal(new[] { b, c }, all);
  }

  [Fact]
  public void TypeSafeEnumCastsToItsOneInstanceAndRefusesUnknownNames()
  {
    // Casting a name returns the one shared instance, so Same holds and not just Equal.
    Assert.Same(ePocketPonyId.RARITY, (ePocketPonyId)"RARITY");
    Assert.Equal("RBW_RARITY", (string)ePocketPonyId.RBW_RARITY);
    Assert.DoesNotContain(ePocketPonyId.NONE, ePocketPonyId.ALL);
    // An unknown name throws rather than giving null or NONE.
    Assert.Throws<InvalidCastException>(() => (ePocketPonyId)"NOBODY");
  }

  [Fact] // V6: each text moves right by half of what its children's renderers add beyond it; disabled renderers and particles don't count
  public void CenterFontsShiftsEachTextByHalfItsChildrensOverhang()
  {
    TextMesh level = new GameObject("Level").AddComponent<TextMesh>();
    level.text = "07";
    TextMesh rank = new GameObject("Rank").AddComponent<TextMesh>();
    rank.text = "Rank";
    rank.transform.SetParent(level.transform);
    rank.transform.localPosition = new Vector3(1f, 0f, 0f);
    TextMesh name = new GameObject("Name").AddComponent<TextMesh>();
    name.text = "Yona";
    name.transform.position = new Vector3(0f, -2f, 0f);
    TextMesh hidden = new GameObject("Hidden").AddComponent<TextMesh>();
    hidden.text = "A long hidden line";
    hidden.transform.SetParent(name.transform, false);
    hidden.GetComponent<MeshRenderer>().enabled = false;
    ParticleSystemRenderer sparkle = new GameObject("Sparkle").AddComponent<ParticleSystemRenderer>();
    sparkle.transform.SetParent(name.transform, false);
    sparkle.bounds = new Bounds(new Vector3(50f, 0f, 0f), Vector3.one);
    CenterFonts centerer = new GameObject("Centerer").AddComponent<CenterFonts>();
    centerer.AddTo("m_TextsToCenter", level);
    centerer.AddTo("m_TextsToCenter", name);

    // "07" is 1 wide. Its child "Rank", at local x 1, is 2 wide and ends at 3, which is 2 beyond
    // the parent, so level moves right by half of that, 1. Name's only children are a disabled
    // text renderer and a particle renderer at x 50; neither counts, so Name stays where it is.
    centerer.Refresh();
    Assert.Equal(new Vector3(1f, 0f, 0f), level.transform.position);
    Assert.Equal(new Vector3(0f, -2f, 0f), name.transform.position);
  }
}
