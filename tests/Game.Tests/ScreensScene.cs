using PocketPonies.Challenge.CallForBackup;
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
  public static T Pony<T>(Transform parent) where T : DisplayPony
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

  public static void Revive(ReviveConfirmationPopupView view)
  {
    Transform t = view.transform;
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
}
