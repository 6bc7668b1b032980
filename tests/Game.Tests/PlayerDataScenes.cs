using System.Collections.Generic;
using PocketPonies.QuestSystem;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes of the player data screens as their files lay them out: the quest list with its panel template and
/// sliding anchors, the event quests screen with its panel template, the quest item popup with its tray.
/// </summary>
static class PlayerDataScenes
{
  public static void Wire(Scene scene, LoadSceneMode mode)
  {
    GameObject root = scene.GetRootGameObjects()[0];
    switch (scene.name)
    {
      case "QuestsView": Quests(root.GetComponent<QuestsView>()); break;
      case "QuestItemPopupView": QuestItemPopup(root.GetComponent<QuestItemPopupView>()); break;
      case "EventQuestsScreenView": EventQuests(root.GetComponent<EventQuestsScreenView>()); break;
    }
  }

  static T Child<T>(Transform parent, string name) where T : Component
  {
    GameObject go = new GameObject(name);
    go.transform.SetParent(parent, false);
    return go.AddComponent<T>();
  }

  /// <summary>An outlined text: its text, the quad showing the outline and the camera drawing it.</summary>
  static T Outline<T>(Transform parent, string name) where T : TextOutline
  {
    GameObject text = new GameObject(name);
    text.transform.SetParent(parent, false);
    text.SetActive(false);
    text.AddComponent<TextMesh>();
    MeshRenderer quad = Child<MeshRenderer>(text.transform, "Outline");
    quad.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4] };
    quad.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
    T outline = text.AddComponent<T>().Set("m_OutlineRenderer", quad).Set("m_OutlineCamera", Child<Camera>(text.transform, "Camera"));
    text.SetActive(true);
    return outline;
  }

  /// <summary>A template under an inactive holder, its parts filled, as a scene keeps a prefab.</summary>
  static T Template<T>(Transform parent) where T : MonoBehaviour
  {
    Transform templates = Child<Transform>(parent, "Templates");
    templates.gameObject.SetActive(false);
    T template = Child<T>(templates, typeof(T).Name);
    Wiring.Fill(template);
    return template;
  }

  static void Quests(QuestsView view)
  {
    view.Set("m_QuestPanelPrefab", Template<QuestPanel>(view.transform));
    Wiring.Fill(view);
    for (int i = 0; i < 3; i++) view.AddTo("m_SlidingAnchors", Child<Transform>(view.transform, "Slide" + i));
  }

  /// <summary>A timeline of that length driving the events given.</summary>
  static TimelineAnimationStarter Timeline(TimelineAnimationStarter starter, double length, params TimelineBaseEvent[] events)
  {
    PlayableDirector director = (PlayableDirector)starter.Get("m_Director");
    director.playableAsset = ScriptableObject.CreateInstance<PlayableAsset>();
    director.playableAsset.duration = length;
    foreach (TimelineBaseEvent timelineEvent in events) starter.AddTo("m_TimelineEvents", timelineEvent);
    return starter;
  }

  /// <summary>The screen with its list (a panel template whose 1 s collect timeline calls its four callbacks) and voice-overs.</summary>
  static void EventQuests(EventQuestsScreenView view)
  {
    EventQuestsPanel panel = Template<EventQuestsPanel>(view.transform);
    Timeline(panel.Director, 1, (TimelineBaseEvent)panel.Get("m_SetColorCallback"), (TimelineBaseEvent)panel.Get("m_GiveCurrencyCallback"),
      (TimelineBaseEvent)panel.Get("m_PauseTimelineCallback"), (TimelineBaseEvent)panel.Get("m_ProgressBarCallback"));
    EventQuestsItemManager list = Child<EventQuestsItemManager>(view.transform, "List").Set("m_PanelPrefab", panel);
    Wiring.Fill(list);
    view.Set("m_ItemManager", list).Set("m_TimeText", Outline<MultiShadowTextOutline>(view.transform, "Time"));
    Wiring.Fill(view);
    Child<EventQuestsVOEventHandler>(view.transform, "Voiceovers");
  }

  /// <summary>The popup: its 1 s timeline, the item's text and the quest item tray (its item template).</summary>
  static void QuestItemPopup(QuestItemPopupView view)
  {
    QuestItemUI tray = Child<QuestItemUI>(view.transform, "Tray").Set("m_QuestAssetBase", Template<QuestAsset>(view.transform));
    Wiring.Fill(tray);
    PlayableDirector timeline = Child<PlayableDirector>(view.transform, "Timeline");
    timeline.playableAsset = ScriptableObject.CreateInstance<PlayableAsset>();
    timeline.playableAsset.duration = 1;
    view.Set("m_QuestUI", tray).Set("m_Timeline", timeline).Set("m_ItemText", Outline<TextOutline>(view.transform, "Text"));
    Wiring.Fill(view);
  }
}
