using System.Collections.Generic;
using PocketPonies.Challenge.CallForBackup;
using PocketPonies.Challenge.Payoff;
using PocketPonies.Challenge.Payoff.StateMachine;
using PocketPonies.Discord.Payoff;
using TMPro;
using UnityEngine.Playables;
using UnityEngine;

/// <summary>
/// The scenes of the screens after a challenge as their files lay them out: the call for backup with its panel
/// template, the revive popup, the payoff with its states and pedestals, the Discord payoff with its meter.
/// </summary>
static class ScreensScene
{
  static T Child<T>(Transform parent, string name) where T : Component
  {
    GameObject go = new GameObject(name);
    go.transform.SetParent(parent, false);
    return go.AddComponent<T>();
  }

  static AlriLix Sprite(Transform parent, string name)
  {
    AlriLix sprite = Child<AlriLix>(parent, name);
    sprite.MeshRenderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
    return sprite;
  }

  /// <summary>A pony on show: its sprite, base and XP bar (level text and fill).</summary>
  public static T Pony<T>(Transform parent) where T : PocketPony
  {
    T pony = Child<T>(parent, "Pony");
    XPBar bar = Child<XPBar>(pony.transform, "XPBar");
    bar.Set("m_LevelText", Child<BoundedText>(bar.transform, "Level")).Set("m_Centre", new GameObject("Fill").transform);
    ((Transform)bar.Get("m_Centre")).SetParent(bar.transform, false);
    return pony.Set("m_PonySprite", Sprite(pony.transform, "Sprite")).Set("m_PonyBase", Sprite(pony.transform, "Base")).Set("m_XPBar", bar);
  }

  /// <summary>A cost button with its cost label.</summary>
  public static T CostButton<T>(Transform parent, string name) where T : PurchasingUIButton
  {
    T button = Child<T>(parent, name);
    Child<BoundedText>(button.transform, "Cost");
    return button;
  }

  public static void Backup(CallForBackupView view)
  {
    Transform templates = new GameObject("Templates").transform;
    templates.SetParent(view.transform, false);
    templates.gameObject.SetActive(false);
    BackupPanel panel = Child<BackupPanel>(templates, "BackupPanel");
    panel.Set("m_PocketPony", Pony<BackupPony>(panel.transform)).Set("m_PlaqueSprite", Sprite(panel.transform, "Plaque"))
      .Set("m_GemButton", CostButton<GemUIButton>(panel.transform, "Gems"));
    Wiring.Fill(panel);
    view.Set("m_BackupPanelResource", panel);
    Wiring.Fill(view);
  }

  /// <summary>The revive popup and its bounce (in and out, unpaused: the popup pauses the game).</summary>
  public static void Revive(ReviveConfirmationPopupView view)
  {
    Transform t = view.transform;
    PopupBounceEffect effect = Child<PopupBounceEffect>(t, "Content").Set("m_Root", t);
    foreach (float to in new[] { 1f, 0f })
    {
      BouncyScale bounce = effect.gameObject.AddComponent<BouncyScale>().Set("m_ItemToScale", effect.gameObject).Set("m_IsHandlingPauseManager", false);
      bounce.Set("m_StartScale", (1 - to) * Vector3.one).AddTo("m_BounceValues", Wiring.Make(typeof(BouncyScale), "BounceValue", "TimeToBounce", 0.2f, "Scale", to * Vector3.one));
      effect.AddTo(to > 0 ? "m_BounceIn" : "m_BounceOut", bounce);
    }
    view.Set("m_GemButton", CostButton<GemUIButton>(t, "Gems")).Set("m_BitButton", CostButton<BitUIButton>(t, "Bits"))
      .Set("m_PonySprite", Wiring.Make(typeof(ReviveConfirmationPopupView), "sPonySprite", "Root", new GameObject("PonyRoot"), "PonySprite", Sprite(t, "Pony"), "BaseSprite", Sprite(t, "Base")));
    Wiring.Fill(view);
  }

  /// <summary>A pony's revive button: its bounce root with a gem and a bit button under it.</summary>
  public static ReviveButton ReviveButton(Transform parent)
  {
    ReviveButton revive = Child<ReviveButton>(parent, "ReviveButton");
    BouncyScale root = Child<BouncyScale>(revive.transform, "Root").Set("m_ItemToScale", revive.gameObject);
    CostButton<GemUIButton>(root.transform, "Gems");
    CostButton<BitUIButton>(root.transform, "Bits");
    return revive;
  }

  /// <summary>A timeline of that length, its events on objects under it.</summary>
  public static PlayableDirector Timeline(Transform parent, string name, double length)
  {
    PlayableDirector director = Child<PlayableDirector>(parent, name);
    director.playableAsset = ScriptableObject.CreateInstance<PlayableAsset>();
    director.playableAsset.duration = length;
    return director;
  }

  /// <summary>The payoff: its context with its states, a 1 s timeline, the next and skip buttons and three pedestals.</summary>
  public static void Payoff(PayoffView view)
  {
    PayoffContext context = Child<PayoffContext>(view.transform, "Context");
    Child<PayoffMainTimelineState>(context.transform, "MainTimeline");
    Child<PayoffSkipToState>(context.transform, "SkipTo");
    Child<PayoffRewardsState>(context.transform, "Rewards");
    Child<PayoffEndState>(context.transform, "End");
    List<PayoffPedestal> pedestals = new List<PayoffPedestal>();
    for (int i = 0; i < 3; i++)
    {
      PayoffPedestal pedestal = Child<PayoffPedestal>(view.transform, "Pedestal" + i);
      DisplayPony pony = Pony<DisplayPony>(pedestal.transform);
      pedestals.Add(pedestal.Set("m_Pony", pony).Set("m_XPBar", pony.Get("m_XPBar")));
    }
    UIButton next = Child<UIButton>(view.transform, "Next");
    Child<BouncyScale>(next.transform, "Bounce").Set("m_ItemToScale", next.gameObject);
    context.Set("m_MainTimeline", Timeline(view.transform, "Timeline", 1)).Set("m_NextButton", next)
      .Set("m_SkipTimelineButton", Child<UIButton>(view.transform, "Skip")).Set("m_Ponies", pedestals);
    view.Set("m_PayoffContext", context);
  }

  /// <summary>The Discord payoff: a 1 s intro, a meter 100 high with its three reward anchors at 30, 60 and 100 and each reward's labels,
  /// bounces and collected overlay, fill particles that take 0.2 s, the next button.</summary>
  public static void Discord(DiscordPayoffView view)
  {
    Transform t = view.transform;
    DiscordPayoffProgressBar bar = Child<DiscordPayoffProgressBar>(t, "Meter");
    Wiring.Fill(bar);
    ((Transform)bar.Get("m_TopAnchor")).localPosition = new Vector3(0, 100, 0);
    view.Set("m_Director", Timeline(t, "Intro", 1)).Set("m_ProgressBar", bar);
    foreach (int height in new[] { 30, 60, 100 })
    {
      Transform anchor = new GameObject("Anchor").transform;
      anchor.localPosition = new Vector3(0, height, 0);
      bar.AddTo("m_RewardAnchors", anchor);
      view.AddTo("m_RewardTexts", Child<TextMeshPro>(t, "Reward"));
      view.AddTo("m_RewardThresholdTexts", Child<TextMeshPro>(t, "Threshold"));
      foreach (string bounces in new[] { "m_RewardBouncyScales", "m_RewardThresholdBouncyScales" })
      {
        BouncyScale bounce = Child<BouncyScale>(t, "Bounce");
        view.AddTo(bounces, bounce.Set("m_ItemToScale", bounce.gameObject));
      }
      MeshRenderer collected = Child<MeshRenderer>(t, "Collected");
      collected.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
      view.AddTo("m_CollectedRewardRenderers", collected);
    }
    UIButton next = Child<UIButton>(t, "Next");
    Child<BouncyScale>(next.transform, "Bounce").Set("m_ItemToScale", next.gameObject);
    view.Set("m_NextButton", next);
    Wiring.Fill(view);
    ParticleSystem.MainModule fill = ((ParticleSystem)view.Get("m_MeterFillParticles")).main;
    fill.duration = 0.2f;
  }
}
