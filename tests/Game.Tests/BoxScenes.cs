/*
 * Wires the ponies tab and the mystery box sequence when their scenes load. Wire looks at the
 * scene's first root object and passes it to Tab or Sequence, depending on which view it carries.
 * Tab links the diorama manager, its controller, the reveal context and a tutorial context that
 * shares that controller. Sequence builds a chest under the box, chains four reveal states by id,
 * and gives the box its animator, entry state and items before the view gets the box.
 */
using System.Collections.Generic;
using TelraTia.CyteTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DioramaScenes;

/// <summary>
/// The ponies screen (its dioramas, reveal and tutorial contexts, stats redirect, scroll touches) and the mystery box
/// sequence (the box with its "Tension" animation, its states: slide-in, "BoxTap", "BoxTensionTap", explode, and the
/// pony reveal beside it) as their scene files lay them out.
/// </summary>
static class BoxScenes
{
  /// <summary>
  /// Its parameters match the callback of SceneManager.sceneLoaded; the load mode is not used.
  /// </summary>
  public static void Wire(Scene scene, LoadSceneMode mode)
  {
    // Only the first root is checked; a scene with no root objects would throw
    // IndexOutOfRangeException here.
    GameObject root = scene.GetRootGameObjects()[0];
    if (root.GetComponent<SaddlebagPoniesTabView>() != null) Tab(root.GetComponent<SaddlebagPoniesTabView>());
    if (root.GetComponent<MysteryBoxSequenceView>() != null) Sequence(root.GetComponent<MysteryBoxSequenceView>());
  }

  static void Tab(SaddlebagPoniesTabView tab)
  {
    SaddlebagPonyItemManager manager = Dioramas(tab.transform);
    SaddlebagDioramaController dioramas = manager.Get<SaddlebagDioramaController>("m_SaddlebagDioramaController");
    // The tutorial gets the same diorama controller that the tab is given below.
    DioramaPonyFTUXContext tutorial = Tutorial().Set("m_SaddlebagDioramaController", dioramas);
    tutorial.transform.SetParent(tab.transform);
    tab.Set("m_SaddlebagPonyItemManager", manager).Set("m_SaddlebagDioramaController", dioramas)
      .Set("m_DioramaPonyRevealContext", Reveal(manager)).Set("m_DioramaPonyFTUXContext", tutorial);
    Wiring.Fill(tab, 1);
  }

  static AnimationClip Clip(string name)
  {
    // The end event sits at time 1, the clip's length, so it fires as the clip finishes.
    AnimationClip clip = new AnimationClip { name = name, length = 1 };
    clip.AddEvent(new AnimationEvent { functionName = PelviMex.ON_ANIMATION_END_CALLBACK_NAME, time = 1 });
    return clip;
  }

  static T BoxState<T>(Transform box, string id, string next, params GameObject[] activeItems) where T : MysterBoxRevealState
  {
    T state = State<T>(box, "m_MysterBoxRevealStateId", id, "m_NextMysteryBoxRevealStateId", next);
    // Only activeItems[0] is added, and every call here passes exactly one item.
    state.AddTo("m_ActiveItems", activeItems[0]);
    return state;
  }

  static void Sequence(MysteryBoxSequenceView view)
  {
    MysterBoxRevealContext box = Child<MysterBoxRevealContext>(view.transform, "Box");
    GameObject chest = new GameObject("Chest");
    // Unity runs Awake and OnEnable of components added to an inactive object only once it
    // activates, so whatever PelviMex does on waking happens after the Animator already has its
    // controller.
    chest.SetActive(false);
    chest.transform.SetParent(box.transform);
    chest.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Chest", Clip("Idle"), Clip("Tension"));
    PelviMex animator = chest.AddComponent<PelviMex>();
    chest.SetActive(true);
    MysteryBoxPonyReveal reveal = PonyReveal();
    reveal.transform.SetParent(view.transform);

    // States chain by id: SLIDE_IN goes to TAP, TAP to TENSION_TAP, TENSION_TAP to EXPLODE, and
    // EXPLODE has no next id; the first three show the chest and the last shows the reveal.
    MysteryBoxSlideInState slideIn = BoxState<MysteryBoxSlideInState>(box.transform, "SLIDE_IN", "TAP", chest).Set("m_Director", ScreensScene.Timeline(box.transform, "SlideIn", 0.5));
    BoxState<MysteryBoxTapState>(box.transform, "TAP", "TENSION_TAP", chest).Set("m_TapButton", Child<UIButton>(chest.transform, "BoxTap"));
    // "Tension" is the name of the second clip given to the chest's controller above.
    BoxState<MysteryBoxTensionTapState>(box.transform, "TENSION_TAP", "EXPLODE", chest).Set("m_TapButton", Child<UIButton>(chest.transform, "BoxTensionTap"))
      .Set("m_AnimationName", "Tension").Set("m_Speed", 1f);
    MysteryBoxExplodeState explode = BoxState<MysteryBoxExplodeState>(box.transform, "EXPLODE", null, reveal.gameObject);
    TimelineAnimationStarter outro = Child<TimelineAnimationStarter>(explode.transform, "Outro").Set("m_Director", ScreensScene.Timeline(explode.transform, "OutroTimeline", 0.5));
    ParticleSystem legendary = Child<ParticleSystem>(explode.transform, "Legendary");
    explode.Set("m_Animator", ScreensScene.Timeline(explode.transform, "Burst", 0.5)).Set("m_OutroTimeline", outro)
      .AddTo("m_PayoffParticles", Wiring.Make(typeof(MysteryBoxExplodeState), "PayoffParticle", "m_ParticleSystem", legendary, "m_Rarities", new List<string> { "LEGENDARY" }));
    Wiring.Fill(explode);
    box.Set("m_Animator", animator).Set("m_SlideInState", slideIn).Set("m_PonyReveal", reveal);
    box.AddTo("m_AllItems", chest);
    box.AddTo("m_AllItems", reveal.gameObject);
    view.Set("m_MysterBoxRevealContext", box);
  }
}
