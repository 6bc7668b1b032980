using System.Collections.Generic;
using PocketPonies.MysteryBoxes;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The ponies screen's reveal parts as the scene lays them out: a diorama (its ponies, each drawn under a visual
/// root, their crystals and the chest), the scroller holding it, the reveal context (slide-in, then the title),
/// the completion context (currency, double XP) beside it, the tutorial context (chest step), and won pictures.
/// </summary>
static class DioramaScenes
{
  public static T Child<T>(Transform parent, string name) where T : Component
  {
    GameObject go = new GameObject(name);
    go.transform.SetParent(parent, false);
    return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
  }

  static AlriLix Sprite(Transform parent, string name)
  {
    AlriLix sprite = Child<AlriLix>(parent, name);
    sprite.MeshRenderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
    return sprite;
  }

  /// <summary>A state of a context, with its ids set before it wakes.</summary>
  public static T State<T>(Transform context, string idField, string id, string nextField = null, string next = null) where T : State
  {
    GameObject go = new GameObject(id);
    go.SetActive(false);
    go.transform.SetParent(context, false);
    T state = go.AddComponent<T>().Set(idField, id);
    if (nextField != null) state.Set(nextField, next);
    go.SetActive(true);
    return state;
  }

  /// <summary>The diorama with its ponies set up as the ponies screen's item manager sets them (a reveal leaves won ponies locked).</summary>
  public static PonyScrollDataItem Diorama(Transform parent, eSaddlebagDiorama id)
  {
    PonyScrollDataItem diorama = Child<PonyScrollDataItem>(parent, id);
    diorama.ItemId = id;
    for (int i = 0; i < PocketPonyDataManager.Instance.GetPoniesFromDiorama(id).Count; i++)
    {
      DisplayPonyDiorama pony = ScreensScene.Pony<DisplayPonyDiorama>(diorama.transform);
      pony.PonySprite.transform.SetParent(Child<Transform>(pony.transform, "Visual"), false);
      pony.XPBar.Set("m_LevelUpGlow", Child<ParticleSystem>(pony.XPBar.transform, "Glow"));
      pony.transform.localPosition = new Vector3(100 * i, 0, 0);
      diorama.AddTo("m_Ponies", pony);
      diorama.AddTo("m_Crystals", Child<MeshRenderer>(diorama.transform, "Crystal" + i));
    }
    diorama.Set("m_ChestTransform", Child<UIButton>(diorama.transform, "Chest").transform);
    diorama.Initialize(new Dictionary<Material, Material>(), true);
    return diorama;
  }

  /// <summary>A won picture given to the reward manager, as the mystery box's explode state gives it.</summary>
  public static DioramaPonyRevealReward Reward(ePocketPonyId pony, bool isLast)
  {
    DioramaPonyRevealReward reward = new GameObject("Reward " + pony).AddComponent<DioramaPonyRevealReward>();
    Wiring.Fill(reward);
    reward.transform.position = new Vector3(0, 500, 0);
    MysteryBoxRewardManager.Instance.AssignReward(pony, reward, isLast);
    return reward;
  }

  static TransformBounce MoveBounce(Transform parent, string name)
  {
    TransformBounce bounce = Child<TransformBounce>(parent, name);
    return bounce.Set("m_ItemToMove", bounce.gameObject);
  }

  /// <summary>The ponies screen's dioramas: the scroller (a window of them), its item manager with its arrows, the diorama
  /// controller (scaler, reveal pool) and the title's effects (outlined title with its blur and shadow, banner bounces).</summary>
  public static SaddlebagPonyItemManager Dioramas(Transform screen)
  {
    PonyScrollItemController scroller = Child<PonyScrollItemController>(screen, "Scroller");
    ScrollData data = Child<ScrollData>(scroller.transform, "Data");
    scroller.Set("m_ScrollData", data).Set("m_ItemContainersParent", Child<Transform>(scroller.transform, "Items"));
    SaddlebagVFXController vfx = Child<SaddlebagVFXController>(screen, "TitleEffects");
    MultiShadowTextOutline title = PlayerDataScenes.Outline<MultiShadowTextOutline>(vfx.transform, "Title");
    Child<UnityStandardAssets.ImageEffects.BlurOptimized>(title.transform, "Blur");
    title.ShadowComponents.Add(new MultiShadowTextOutline.ShadowComponent { ShadowObject = Child<TextMesh>(title.transform, "Shadow").gameObject });
    vfx.Set("m_DioramaTitle", title);
    foreach (string screenShape in new[] { "Ipad", "Iphone" })
      vfx.Set("m_Banner" + screenShape + "Bounce", Wiring.Make(typeof(SaddlebagVFXController), "sBannerBounces",
        "BounceIn", MoveBounce(vfx.transform, screenShape + "In"), "BounceOut", MoveBounce(vfx.transform, screenShape + "Out")));
    Wiring.Fill(vfx);
    vfx.Get<MaskedShineEffect>("m_CompletedDioramaTitleShine").gameObject.SetActive(false);
    SaddlebagDioramaController dioramas = Child<SaddlebagDioramaController>(screen, "Dioramas").Set("m_SaddlebagVFXController", vfx).Set("m_DioramaScroller", scroller);
    Wiring.Fill(dioramas);
    SaddlebagPonyItemManager manager = Child<SaddlebagPonyItemManager>(screen, "ItemManager").Set("ast", scroller).Set("m_ScrollData", data)
      .Set("m_SaddlebagDioramaController", dioramas);
    Wiring.Fill(manager);
    scroller.RegisterObserver(manager);
    return manager;
  }

  /// <summary>The ponies screen on the diorama (put in its scroller as the item manager puts it), the reveal context with
  /// its states (slide-in, then the title and arrows) and the completion context beside it.</summary>
  public static DioramaPonyRevealContext Reveal(PonyScrollDataItem diorama)
  {
    SaddlebagPonyItemManager manager = Dioramas(new GameObject("PoniesScreen").transform);
    ScrollItemController scroller = manager.Get<ScrollItemController>("ast");
    scroller.ScrollData.ComponentList.Add(diorama);
    scroller.SnapToItem(0);
    return Reveal(manager);
  }

  /// <summary>The reveal context with its states beside the screen's dioramas (their item manager).</summary>
  public static DioramaPonyRevealContext Reveal(SaddlebagPonyItemManager manager)
  {
    Transform screen = manager.transform.parent;
    ScrollItemController scroller = manager.Get<ScrollItemController>("ast");
    DioramaPonyRevealContext reveal = Child<DioramaPonyRevealContext>(screen, "Reveal");
    reveal.Set("m_Shelves", Child<Transform>(screen, "Shelves")).Set("m_DioramaCompleteContext", Complete(screen));
    DioramaPonyRevealSlideInState slideIn = State<DioramaPonyRevealSlideInState>(reveal.transform, "m_DioramaPonyRevealStateId", "SLIDE_IN", "m_NextDioramaPonyRevealStateId", "UI");
    slideIn.Set("m_ScrollItemController", scroller);
    Wiring.Fill(slideIn);
    slideIn.Get<Transform>("m_ShelvesOffscreenTransform").position = new Vector3(0, -800, 0);
    DioramaPonyRevealUIState ui = State<DioramaPonyRevealUIState>(reveal.transform, "m_DioramaPonyRevealStateId", "UI");
    ui.Set("m_SaddlebagPonyItemManager", manager);
    Wiring.Fill(ui);
    return reveal;
  }

  static DioramaCompleteContext Complete(Transform screen)
  {
    DioramaCompleteContext complete = Child<DioramaCompleteContext>(screen, "Complete");
    complete.AddTo("m_CrystalWhiteOutBounces", Child<WhiteOutBounce>(complete.transform, "Crystal").Set("m_Renderer", Sprite(complete.transform, "CrystalRenderer").MeshRenderer));
    DioramaCompleteCurrencyState currency = State<DioramaCompleteCurrencyState>(complete.transform, "m_DioramaCompleteStateId", "CURRENCY_STATE");
    foreach (string kind in new[] { "Gem", "Bit" })
    {
      Transform holder = Child<Transform>(currency.transform, kind + "Holder");
      TransformBounce bounce = Child<TransformBounce>(holder, kind + "Bounce");
      Transform display = Child<Transform>(bounce.transform, kind + "Display");
      bounce.Set("m_ItemToMove", display.gameObject);
      MeshRenderer icon = Child<MeshRenderer>(display, "Icon");
      icon.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
      TextOutline text = PlayerDataScenes.Outline<TextOutline>(display, "Text");
      text.gameObject.AddComponent<AlignToRenderer>();
      currency.Set("m_" + kind + "Renderer", icon).Set("m_" + kind + "BurstText", text).Set("m_" + kind + "TransformBounce", bounce);
    }
    Wiring.Fill(currency);
    DioramaCompleteDoubleXpState doubleXp = State<DioramaCompleteDoubleXpState>(complete.transform, "m_DioramaCompleteStateId", "DOUBLE_XP_STATE");
    Wiring.Fill(doubleXp);
    return complete;
  }

  /// <summary>The tutorial context with its chest step, under the screen.</summary>
  public static DioramaPonyFTUXContext Tutorial()
  {
    DioramaPonyFTUXContext tutorial = new GameObject("Tutorial").AddComponent<DioramaPonyFTUXContext>();
    State<DioramaPonyFTUXChestState>(tutorial.transform, "m_DioramaPonyFTUXStateId", "CHEST");
    return tutorial;
  }

  static BouncyScale Bounce(Transform parent, string name)
  {
    BouncyScale bounce = Child<BouncyScale>(parent, name);
    return bounce.Set("m_ItemToScale", bounce.gameObject);
  }

  /// <summary>The mystery box's pony reveal: the pony with its won picture, the rarity plate (name, plaque, glow) and the display state with its 1 s XP bar timeline.</summary>
  public static MysteryBoxPonyReveal PonyReveal()
  {
    MysteryBoxPonyReveal reveal = new GameObject("PonyReveal").AddComponent<MysteryBoxPonyReveal>();
    MysteryBoxPonyAsset pony = ScreensScene.Pony<MysteryBoxPonyAsset>(reveal.transform);
    DioramaPonyRevealReward picture = Child<DioramaPonyRevealReward>(pony.transform, "Reward");
    Wiring.Fill(picture);
    pony.Set("m_PonyReward", picture).Set("m_PonyRewardBounce", Bounce(pony.transform, "Bounce"))
      .Set("m_PonyCamera", Child<Camera>(pony.transform, "Camera")).Set("m_ScreenGlow", Sprite(pony.transform, "Glow").MeshRenderer);
    MysteryBoxRarityPlate plate = Child<MysteryBoxRarityPlate>(reveal.transform, "Plate");
    TextOutline name = PlayerDataScenes.Outline<TextOutline>(plate.transform, "Name");
    Child<TextMesh>(plate.transform, "Rarity").gameObject.AddComponent<LocalizedTextShadow>().Set("m_ShadowText", Child<TextMesh>(plate.transform, "Shadow"));
    plate.Set("m_NameText", name).Set("m_RarityText", plate.GetComponentInChildren<LocalizedTextShadow>())
      .Set("m_RarityPlaque", Sprite(plate.transform, "Plaque")).Set("m_RarityPlaqueShadow", Sprite(plate.transform, "PlaqueShadow"))
      .Set("m_NameBounce", Bounce(plate.transform, "NameBounce")).Set("m_RarityPlateBounce", Bounce(plate.transform, "PlateBounce"));
    Wiring.Fill(plate);
    reveal.Set("m_Pony", pony).Set("m_RarityPlate", plate);
    PonyRevealDisplayRewardState display = State<PonyRevealDisplayRewardState>(reveal.transform, "m_PonyRevealState", "DISPLAY_REWARD");
    TimelineAnimationStarter xpBar = Child<TimelineAnimationStarter>(display.transform, "XPBar");
    UnityEngine.Playables.PlayableDirector director = Child<UnityEngine.Playables.PlayableDirector>(xpBar.transform, "Director");
    director.playableAsset = ScriptableObject.CreateInstance<UnityEngine.Playables.PlayableAsset>();
    director.playableAsset.duration = 1;
    display.Set("m_XPBarAnimation", xpBar.Set("m_Director", director));
    return reveal;
  }

  const string TOKENS = @"{ ""m_Sprites"": [""Bonus_Scootaloo"", ""Bonus_SweetieBelle"", ""Bonus_AppleBloom"", ""Bonus_Gabby""],
    ""m_Resolutions"": [ { ""m_Scale"": 0, ""m_SpriteDataList"": { ""m_Values"": [
      { ""name"": ""Bonus_Scootaloo"" }, { ""name"": ""Bonus_SweetieBelle"" }, { ""name"": ""Bonus_AppleBloom"" }, { ""name"": ""Bonus_Gabby"" } ] } } ] }";

  /// <summary>The chest popup: its chest, texts, screenshot quad and the even and odd token layouts (token sprites from the bonus atlas).</summary>
  public static void Wire(Scene scene, LoadSceneMode mode)
  {
    DioramaChestPopupView view = scene.GetRootGameObjects()[0].GetComponent<DioramaChestPopupView>();
    if (view == null) return;
    TorriDex atlas = Child<TorriDex>(view.transform, "Atlas");
    JsonUtility.FromJsonOverwrite(TOKENS, atlas);
    foreach (string layout in new[] { "Even", "Odd" })
    {
      Transform holder = Child<Transform>(view.transform, layout);
      view.Set("m_" + layout + "PoniesLayout", holder.gameObject);
      for (int i = 0; i < (layout == "Even" ? 6 : 5); i++)
      {
        AlriLix token = Sprite(holder, "Token" + i);
        token.SwitchCollectionAndSprite(atlas);
        view.AddTo("m_" + layout + "PonyTokens", Wiring.Make(typeof(DioramaChestPopupView), "sPonyTokens",
          "PonyAsset", token, "Background", Sprite(holder, "Background" + i), "Checkmark", Child<Transform>(holder, "Check" + i).gameObject));
      }
    }
    Child<TextMesh>(view.transform, "Description").gameObject.AddComponent<LocalizedTextShadow>().Set("m_ShadowText", Child<TextMesh>(view.transform, "Shadow"));
    view.Set("m_Chest", Sprite(view.transform, "Chest")).Set("m_Title", PlayerDataScenes.Outline<MultiShadowTextOutline>(view.transform, "Title"))
      .Set("m_Description", view.GetComponentInChildren<LocalizedTextShadow>()).Set("m_DescriptionTextMesh", view.transform.Find("Description").GetComponent<TextMesh>());
    Wiring.Fill(view);
  }

  public static T Get<T>(this object target, string field) { return (T)Wiring.Get(target, field); }
}
