/*
 * Drives the store and upsell screens end to end through the flow manager, over scenes whose root
 * views are filled in on load by the nested Scenes class. The constructor subscribes Scenes.Wire
 * to sceneLoaded, creates the top HUD, registers the store callbacks and launches the flow,
 * waiting until it settles; Dispose unsubscribes before the base teardown. Tests move between
 * views with Go, OpenStore and AnswerDialog, which trigger an action or tap a button and then step
 * frames until the flow is idle. They assert on currency funds, the view on top, HUD text and
 * where the scrolled store puts each pack group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PocketPonies.MysteryBoxes;
using PocketPonies.Upsell;
using PocketPonies.Utilities;
using TelraTia.BelnoTra.Views.Dialogs;
using TelraTia.CyteTec;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// E6, E7, E10-E13: the saddlebag store, in-game purchases, the upsell screens and the purchase sequence,
/// through the flow on scenes wired as the scene files would be (Scenes below).
/// </summary>
public class StoreTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }
  /// <summary>
  /// Key of the view on top of the flow, or null when none is shown; most waits below compare it
  /// with a view key.
  /// </summary>
  static string Top { get { return Flow.CurrentView == null ? null : Flow.CurrentView.Key; } }
  static TopHUDController Hud { get { return TopHUDController.Instance; } }

  public StoreTests()
  {
    // Subscribed before anything loads, so every scene the flow opens from here on has its root
    // view wired by Scenes.Wire.
    SceneManager.sceneLoaded += Scenes.Wire;
    // As AppLauncher: the top bar and the store's callbacks; the flow starts on a plain view (a PopupView).
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    StoreUtilities.InitializeStoreCallbacks();
    Flow.Launch("XML/Flow", "DETECTED_PROGRESSION_POPUP", false);
    // A false result from RunUntil fails the setup instead of letting a test start mid-transition.
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView != null));
  }

  public override void Dispose()
  {
    // sceneLoaded is a static event, so the handler must be removed here or it would keep firing
    // in later tests.
    SceneManager.sceneLoaded -= Scenes.Wire;
    base.Dispose();
  }

  /// <summary>
  /// Returns false at once when the flow does not take the action; otherwise waits until the
  /// display callback has run and the flow is no longer busy.
  /// </summary>
  static bool Go(string action, Dictionary<string, object> parameters = null)
  {
    bool displayed = false;
    if (!Flow.TriggerAction(action, parameters, () => displayed = true)) return false;
    return Wiring.RunUntil(() => displayed && !Flow.IsBusy);
  }

  static SaddlebagStoreTabView OpenStore(string sectionKey, object section = null)
  {
    // The parameters carry one key naming the section to open; its value is true unless a section
    // value, such as a box type, is given.
    Assert.True(Go("OPEN_SADDLEBAG_STORE", new Dictionary<string, object> { { sectionKey, section ?? true } }));
    // A second wait, with its own limit, for the flow to settle after the store opens; the cast
    // then fails if the store is not on top.
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy, 60));
    return (SaddlebagStoreTabView)Flow.CurrentView;
  }

  /// <summary>
  /// GameObject.Find returns only active objects, so a hidden or missing group makes this throw.
  /// </summary>
  static Transform Group(string name) { return GameObject.Find(name).transform; }

  /// <summary>A finger on the dialog's confirm (true) or cancel button, then frames until the flow settles.</summary>
  static void AnswerDialog(bool confirm)
  {
    DialogPromptView dialog = Assert.IsType<DialogPromptView>(Flow.CurrentView);
    // The confirm or cancel button is read from the dialog's field and tapped through its
    // transform, reaching the collider set up in Scenes.Button.
    Wiring.Tap(((GameObject)dialog.Get(confirm ? "m_ConfirmButton" : "m_CancelButton")).transform);
    // Waits until the dialog is no longer on top, whatever view it returns to.
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Top != "DIALOG_PROMPT"));
  }

  /// <summary>
  /// The HUD text, not the funds: it can lag behind the currency manager, as the paid-pack test
  /// shows.
  /// </summary>
  static string Shown(CurrencyUIController counter) { return counter.transform.Find("Display").GetComponent<TextMesh>().text; }

  [Fact] // E6: sections, rows, the tallies' scroll, a real-money pack's age gate passed by a finger on confirm, and the paid pack granted as
  // its thank-you dialog closes
  public void Store_opens_at_a_section_in_rows_and_grants_a_paid_pack_when_focus_returns()
  {
    // Opening at the gem section scrolls the content so the Gems group sits at world y 0.
    OpenStore(SaddlebagStoreTabView.GEM_STORE_KEY);
    Assert.Equal(0f, Group("Gems").position.y, 3);
    // The four one-size box packs are laid out in rows: three in row 01, the fourth alone in row
    // 02.
    Assert.Equal(new[] { 3, 1 }, new[] { Group("Boxes").Find("01").childCount, Group("Boxes").Find("02").childCount });
    // Inside the content Gems stays at local y -250, so its world y of 0 comes from moving the
    // content, not the group.
    Assert.Equal(-250f, Group("Gems").localPosition.y, 3);

    // A tap on the HUD bit tally while the store is open scrolls to the Bits group and keeps the
    // store on top; twenty frames let the scroll end.
    Hud.transform.Find("BitCounter/Tally").GetComponent<UIButton>().OnButtonFire();
    Frames(20);
    Assert.Equal(0f, Group("Bits").position.y, 3);
    Assert.Equal("SADDLEBAG_STORE", Top);

    // A real-money pack's button opens the age gate dialog before any purchase starts.
    GameObject.Find("GemPack_Small").GetComponentInChildren<PocketPoniesStorePackController>().OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Top == "DIALOG_PROMPT" && !Flow.IsBusy));
    AnswerDialog(true);
    Frames(30);
    // Passing the gate starts the purchase but grants nothing yet.
    Assert.Equal(0, GemCurrencyManager.GetFundsAmount());

    // Completion adds the 25 gems at once and opens the thank-you dialog, while the HUD still
    // shows 0 until that dialog closes and the counter catches up.
    UnityPurchasing.CompletePurchase("GemPack_Small");
    Assert.Equal(25, GemCurrencyManager.GetFundsAmount());
    Assert.True(Wiring.RunUntil(() => Top == "DIALOG_PROMPT" && !Flow.IsBusy));
    Assert.Equal("0", Shown(Hud.GemUIController));
    AnswerDialog(true);
    Assert.Equal("SADDLEBAG_STORE", Top);
    Assert.True(Wiring.RunUntil(() => Shown(Hud.GemUIController) == "25"));
    Assert.Equal(25, GemCurrencyManager.GetFundsAmount());
  }

  [Fact] // E6 rules: an empty group hides; a paid bit pack adds its bits as its dialog closes; a failed age gate leaves the store
  public void Empty_groups_hide_bit_packs_grant_their_bits_and_a_failed_age_gate_leaves_the_store()
  {
    OpenStore(SaddlebagStoreTabView.BIT_STORE_KEY);
    PackGroupController boxes = Group("Boxes").GetComponent<PackGroupController>();
    System.Collections.Hashtable config = (System.Collections.Hashtable)ConfigurationManager.Instance.Get("m_Values");
    // The shared configuration is edited in place: an empty MysteryBoxPacks list makes Initialize
    // hide the box group.
    config["MysteryBoxPacks"] = new System.Collections.ArrayList();
    boxes.Initialize();
    Assert.False(boxes.gameObject.activeSelf);
    // The key is removed again so the empty list does not reach later steps.
    config.Remove("MysteryBoxPacks");

    // Unlike gems, a completed bit pack waits for its thank-you dialog: funds stay 0 until it is
    // confirmed, then become 500.
    UnityPurchasing.CompletePurchase("BitPack_Small");
    Assert.Equal(0, BitCurrencyManager.GetFundsAmount());
    Assert.True(Wiring.RunUntil(() => Top == "DIALOG_PROMPT" && !Flow.IsBusy));
    AnswerDialog(true);
    Assert.Equal(500, BitCurrencyManager.GetFundsAmount());

    GameObject.Find("BitPack_Small").GetComponentInChildren<PocketPoniesStorePackController>().OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Top == "DIALOG_PROMPT" && !Flow.IsBusy));
    // Cancelling the age gate sends the flow GO_TO_MAP, leaving the store, with the 500 bits
    // untouched.
    AnswerDialog(false);
    Assert.Equal("GO_TO_MAP", Flow.LastUsedActionKey);
    Assert.Equal(500, BitCurrencyManager.GetFundsAmount());
  }

  [Fact] // E6 rules: a row restores each pack's own sale tags: a discounted bit-priced pack's, not the real-money pack after it
  public void Pack_rows_restore_only_each_packs_own_sale_tags()
  {
    // The boost pack is built outside any scene; its tag is the only one starting active.
    BoostStorePack boosts = Scenes.BoostPack();
    GameObject boostTag = new GameObject("BoostTag"), gemTag = new GameObject("GemTag");
    GameObject iapTag = new GameObject("IapTag");
    // The gem pack's tag and the buy button's tag start hidden, so any of them shown after
    // Initialize was switched on by the row.
    gemTag.SetActive(false);
    iapTag.SetActive(false);
    boosts.AddTo("m_DiscountTags", boostTag);
    GemStorePack gems = new GameObject("Gems").AddComponent<GemStorePack>().Set("m_PackName", "GemPack_Small");
    gems.Set("m_BuyButton", new GameObject("Buy").AddComponent<PocketPoniesStorePackController>().Set("m_DiscountTag", iapTag)
      .Set("m_OriginalPriceText", new GameObject("Price").AddComponent<BoundedText>()));
    gems.AddTo("m_DiscountTags", gemTag);
    PackGroupController group = new GameObject("Group").AddComponent<PackGroupController>();
    group.AddTo("m_OrderedPacks", boosts);
    group.AddTo("m_OrderedPacks", gems);
    // Initializing lays out both packs and restores sale tags per pack: the discounted boost
    // pack's tag is on, the gem pack's stays off.
    group.Initialize();
    Assert.True(boosts.IsDiscountActive);
    Assert.True(boostTag.activeSelf);
    Assert.False(gemTag.activeSelf);
    // The gem pack is reparented into row 01 of the group.
    Assert.Same(group.transform.Find("01"), gems.transform.parent);
  }

  [Fact] // E7: a bit pack bought through its bit button and the confirmation popup; a pony bought with gems
  public void Confirmed_purchases_spend_the_currency_and_grant_the_pack_or_the_ponys_box()
  {
    // 500 bits given and shown on the HUD counter, enough for one 200-bit box.
    BitCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING, 500);
    Hud.BitUIController.SetCurrencyAmount(500);
    // The mystery box section opens with COMMON as its section value.
    OpenStore(SaddlebagStoreTabView.MYSTERYBOX_STORE_KEY, "COMMON");
    BitPurchaseButton button = Group("Boxes").GetComponentInChildren<BitPurchaseButton>();
    Assert.Equal(200, button.Cost);
    button.OnButtonFire();
    // With enough bits the button opens the confirmation popup; nothing is spent until its
    // purchase button fires.
    Assert.True(Wiring.RunUntil(() => Top == "PURCHASE_CONFIRMATION_POPUP" && !Flow.IsBusy));
    Assert.Equal(500, BitCurrencyManager.GetFundsAmount());
    ((UIButton)Flow.CurrentView.Get("m_PurchaseButton")).OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Top == "SADDLEBAG_STORE" && !Flow.IsBusy));
    // Worked: 500 - 200 = 300 bits left, one COMMON box granted, and one pending purchase counted
    // by the probability manager.
    Assert.Equal(300, BitCurrencyManager.GetFundsAmount());
    Assert.Equal(1, MysteryBoxCurrencyManager.GetFundsAmount(eMysteryBoxType.COMMON));
    Assert.Equal(1, Singleton<PocketPonies.MysteryBoxes.Probabilities.MysteryBoxProbabilityManager>.Instance.Get("m_PendingPurchases"));

    // 40 gems for a pony priced "30" in the popup parameters; the cost travels as a string and the
    // currency as the type's full name.
    GemCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING, 40);
    PocketPonyData pony = PocketPonyDataManager.Instance.GetPonyData(ePocketPonyId.ALL[1]);
    // Box count of the pony's rarity before the purchase, compared after it.
    int boxes = MysteryBoxCurrencyManager.GetFundsAmount(pony.MysteryBoxRarity);
    Assert.True(Go(BasePurchaseConfirmationPopup.GO_TO_PURCHASE_CONFIRMATION_POPUP, new Dictionary<string, object> {
      { BasePurchaseConfirmationPopup.SELECTED_PONY_ID_KEY, pony.PonyId },
      { BasePurchaseConfirmationPopup.PURCHASE_COST_KEY, "30" },
      { BasePurchaseConfirmationPopup.CURRENCY_TYPE_KEY, typeof(GemCurrency).ToString() } }));
    ((UIButton)Flow.CurrentView.Get("m_PurchaseButton")).OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Top == "SADDLEBAG_STORE" && !Flow.IsBusy));
    // 40 - 30 = 10 gems left, bits unchanged, one more box of the pony's rarity, and the pony id
    // saved as the purchased pony.
    Assert.Equal(10, GemCurrencyManager.GetFundsAmount());
    Assert.Equal(300, BitCurrencyManager.GetFundsAmount());
    Assert.Equal(boxes + 1, MysteryBoxCurrencyManager.GetFundsAmount(pony.MysteryBoxRarity));
    Assert.Equal((string)pony.PonyId, SaveManager.Instance.PurchasedPony);
  }

  [Fact] // E7 rules: short of bits the pack's button scrolls the store to the bits; backing out of the popup buys nothing
  public void Short_of_bits_the_pack_redirects_and_a_closed_popup_buys_nothing()
  {
    OpenStore(SaddlebagStoreTabView.MYSTERYBOX_STORE_KEY, "COMMON");
    // The store opens at the boxes, so Bits is not yet at the top.
    Assert.NotEqual(0f, Group("Bits").position.y, 3);
    // With no bits the box's bit button opens no popup: it scrolls the store to the Bits group
    // instead.
    Group("Boxes").GetComponentInChildren<BitPurchaseButton>().OnButtonFire();
    Frames(20);
    Assert.Equal("SADDLEBAG_STORE", Top);
    Assert.Equal(0f, Group("Bits").position.y, 3);

    BitCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING, 500);
    // SendMessage calls RefreshPacks on the view's components so the packs reread the new funds
    // before the button is tried again.
    Flow.CurrentView.SendMessage("RefreshPacks");
    Group("Boxes").GetComponentInChildren<BitPurchaseButton>().OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Top == "PURCHASE_CONFIRMATION_POPUP" && !Flow.IsBusy));
    // CLOSE backs out of the popup to the store: no bits spent and no box granted.
    Assert.True(Go("CLOSE"));
    Assert.Equal("SADDLEBAG_STORE", Top);
    Assert.Equal(500, BitCurrencyManager.GetFundsAmount());
    Assert.Equal(0, MysteryBoxCurrencyManager.NumBoxes);
  }

  [Fact] // E10: short of bits, a bit button opens the upsell; its OK opens the store at the bit packs
  public void Insufficient_bits_upsell_routes_to_the_stores_bit_section()
  {
    BitUIButton button = new GameObject("Revive").AddComponent<BitUIButton>();
    // The button gets a BoundedText child for its cost label before Initialize sets the cost to
    // 100.
    new GameObject("Cost").AddComponent<BoundedText>().transform.SetParent(button.transform);
    button.Initialize(100);
    bool flowed = false;
    // With no bits, firing opens the insufficient-bits upsell instead of raising FlowAction.
    button.FlowAction += () => flowed = true;
    button.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Top == "UPSELL_POPUP" && !Flow.IsBusy));
    Assert.False(flowed);

    UpsellView upsell = (UpsellView)Flow.CurrentView;
    ((UIButton[])upsell.Get("m_OkButtons"))[0].OnButtonFire();
    // The first OK button belongs to the insufficient-bits entry built in Scenes.Upsell and opens
    // the store scrolled to Bits.
    Assert.True(Wiring.RunUntil(() => Top == "SADDLEBAG_STORE" && !Flow.IsBusy));
    Assert.Equal(0f, Group("Bits").position.y, 3);

    // The gem upsell's OK button is the second one; twenty more frames let the scroll reach the
    // Gems group.
    Flow.TriggerUpsell(UpsellView.eUpsellType.INSUFFICIENT_GEMS);
    Assert.True(Wiring.RunUntil(() => Top == "UPSELL_POPUP" && !Flow.IsBusy));
    ((UIButton[])Flow.CurrentView.Get("m_OkButtons"))[1].OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Top == "SADDLEBAG_STORE" && !Flow.IsBusy));
    Frames(20);
    Assert.Equal(0f, Group("Gems").position.y, 3);
  }

  [Fact] // E11: the badge on the upsell pony shows the offer and counts down; the popup opening plays its actions in time
  public void Upsell_badge_counts_down_on_the_offered_pony_and_the_opening_calls_back_at_its_end()
  {
    DateTime now = new DateTime(2024, 1, 1, 12, 0, 0);
    // A fixed clock, so the badge's remaining time is exact.
    TimeUtilities.CurrentTime = now;
    ePocketPonyId pony = ePocketPonyId.ALL[2];
    // The pony ALL[2] is offered with a discount ending ten minutes later; ReloadUpsell makes the
    // upsell read that saved offer.
    SaveManager.Instance.SavePonyUpsell((string)pony, (string)ePocketPonyId.NONE, 0, now.AddMinutes(10), 0, UpsellUtilities.eLocation.SuccessPayoff_BitsAndXp);
    UpsellUtilities.Instance.ReloadUpsell();

    BoundedText[] texts = Enumerable.Range(0, 3).Select(i => new GameObject("Text" + i).AddComponent<BoundedText>()).ToArray();
    TextMesh plain = new GameObject("Price").AddComponent<TextMesh>();
    UpsellDiscountBadge badge = new GameObject("Badge").AddComponent<UpsellDiscountBadge>()
      .Set("m_DiscountText1", texts[0]).Set("m_DiscountText2", texts[1]).Set("m_TimerText", texts[2])
      .Set("m_SingleWordAnchor", new GameObject("Anchor").transform).Set("m_DisabledText", new List<TextMesh> { plain });
    // For the offered pony the badge fills its three texts and hides the plain price.
    badge.Initialize(pony);
    Assert.Equal(new[] { "SAVE", "25%NOW", "00:10:00" }, texts.Select(t => t.GetComponent<TextMesh>().text));
    Assert.False(plain.gameObject.activeSelf);
    // Nine and a half minutes later one frame updates the timer: 10:00 - 9:30 leaves 00:00:30.
    TimeUtilities.CurrentTime = now.AddMinutes(9).AddSeconds(30);
    Frames(1);
    Assert.Equal("00:00:30", texts[2].GetComponent<TextMesh>().text);

    TextMesh otherPlain = new GameObject("OtherPrice").AddComponent<TextMesh>();
    // A pony not under the offer keeps its plain price shown.
    new GameObject("Other").AddComponent<UpsellDiscountBadge>().Set("m_DisabledText", new List<TextMesh> { otherPlain }).Initialize(ePocketPonyId.ALL[3]);
    Assert.True(otherPlain.gameObject.activeSelf);

    // Animation time 0.5 with one linear move from the origin to y 10.
    UpsellPonyPopupOpening opening = new GameObject("Opening").AddComponent<UpsellPonyPopupOpening>().Set("m_AnimationTime", 0.5f);
    Transform from = new GameObject("From").transform, to = new GameObject("To").transform, mover = new GameObject("Mover").transform;
    to.position = new Vector3(0, 10, 0);
    opening.AddTo("m_AnimationMoves", new UpsellPonyPopupOpening.AnimationMove { m_MoveThreashold = 0.1f, m_MoveTime = 0.2f, m_ObjectToMoveTransform = mover,
      m_InitialPosition = from, m_FinalPosition = to, m_EaseType = InterpolateValue.EaseType.Linear });
    opening.Initialize();
    bool done = false;
    opening.StartAnimation(() => done = true);
    Frames(2);
    // The mover has not left the start after two frames, is halfway (y 5 of 10) after six and at
    // the end after eleven, while the completion callback runs only later.
    Assert.Equal(Vector3.zero, mover.position);
    Frames(4);
    Assert.Equal(5f, mover.position.y, 3);
    Frames(5);
    Assert.Equal(to.position, mover.position);
    Assert.False(done);
    Assert.True(Wiring.RunUntil(() => done, 10));
  }

  /// <summary>The upsell offers the pony, its discount running until the given end (none: default).</summary>
  static ePocketPonyId OfferPony(DateTime end)
  {
    ePocketPonyId pony = ePocketPonyId.ALL[2];
    SaveManager.Instance.SavePonyUpsell((string)pony, (string)ePocketPonyId.NONE, 0, end, 0, UpsellUtilities.eLocation.SuccessPayoff_BitsAndXp);
    UpsellUtilities.Instance.ReloadUpsell();
    return pony;
  }

  [Fact] // E11: the timed pony upsell shows the offered pony with its discount, and closes and ends the upsell when the time is over
  public void Pony_upsell_popup_shows_the_discounted_pony_and_closes_when_its_time_is_over()
  {
    DateTime now = new DateTime(2024, 1, 1, 12, 0, 0);
    TimeUtilities.CurrentTime = now;
    ePocketPonyId pony = OfferPony(now.AddMinutes(10));
    Assert.True(Go("GO_TO_PONY_UPSELL", new Dictionary<string, object> { { UpsellPonyPopupView.PONY_UPSELL_KEY, true } }));
    UpsellPonyPopup popup = Flow.CurrentView.GetComponentInChildren<UpsellPonyPopup>();
    Assert.Equal("PONY_UPSELL_POPUP", Top);
    // The purchase button is keyed by the pony id string, the timed section shows while the
    // discount runs, the old price is the pony's base cost, and the name's first shadow takes the
    // first shadow colour of the pony's element.
    Assert.Equal((string)pony, ((PocketPonyPurchaseButton)popup.Get("m_PurchaseButton")).PackName);
    Assert.True(((GameObject)popup.Get("m_TimedUpsell")).activeSelf);
    Assert.Equal(PocketPonyDataManager.Instance.GetPonyData(pony).Cost.ToString(), ((BoundedText)popup.Get("m_OldPriceText")).GetComponent<TextMesh>().text);
    Assert.Equal(eElementId.TEXT_SHADOW_COLORS[PocketPonyDataManager.Instance.GetPonyData(pony).Element][0],
      (Color32)((MultiShadowTextOutline)popup.Get("m_PonyName")).ShadowComponents[0].ShadowObject.GetComponent<TextMesh>().color);

    // At 9:59 the popup stays; reaching the end time makes it close itself with CLOSE.
    TimeUtilities.CurrentTime = now.AddMinutes(9).AddSeconds(59);
    Frames(5);
    Assert.Equal("PONY_UPSELL_POPUP", Top);
    TimeUtilities.CurrentTime = now.AddMinutes(10);
    Assert.True(Wiring.RunUntil(() => Top != "PONY_UPSELL_POPUP" && !Flow.IsBusy));
    Assert.Equal("CLOSE", Flow.LastUsedActionKey);
    // After a reload the offer is gone: no upsell pony and no discount.
    UpsellUtilities.Instance.ReloadUpsell();
    Assert.Equal(ePocketPonyId.NONE, UpsellUtilities.Instance.CurrentUpsellPony);
    Assert.False(UpsellUtilities.Instance.HasDiscount);
  }

  [Fact] // E11 rules: the discount stands until the end of time is checked; no countdown, no discount layout; a pony bought over the popup ends the upsell
  public void Pony_upsell_discount_ends_only_when_checked_and_a_bought_pony_ends_the_upsell()
  {
    DateTime now = new DateTime(2024, 1, 1, 12, 0, 0);
    TimeUtilities.CurrentTime = now;
    ePocketPonyId pony = OfferPony(now.AddMinutes(1));
    // With the offer saved the locked visual shows and the end is not yet reached.
    Assert.True(UpsellUtilities.Instance.DisplayLockedVisual);
    Assert.False(UpsellUtilities.Instance.CheckForEndOfTime());
    // Past the end, HasDiscount still holds: only CheckForEndOfTime ends the offer, returning true
    // the first time and false once it is over.
    TimeUtilities.CurrentTime = now.AddMinutes(2);
    Assert.True(UpsellUtilities.Instance.HasDiscount);
    Assert.False(UpsellUtilities.Instance.CanShowGrindDiscount);
    Assert.True(UpsellUtilities.Instance.CheckForEndOfTime());
    Assert.False(UpsellUtilities.Instance.CheckForEndOfTime());

    // default(DateTime) as the end gives an offer without a discount, and the popup hides its
    // timed section.
    OfferPony(default(DateTime));
    Assert.False(UpsellUtilities.Instance.HasDiscount);
    Assert.True(Go("GO_TO_PONY_UPSELL"));
    Assert.False(((GameObject)Flow.CurrentView.GetComponentInChildren<UpsellPonyPopup>().Get("m_TimedUpsell")).activeSelf);
    GemCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING, 40);
    // Buying the offered pony through the confirmation popup routes the flow to
    // OPEN_SADDLEBAG_PONIES and clears the upsell pony; 40 - 30 = 10 gems left.
    Assert.True(Go(BasePurchaseConfirmationPopup.GO_TO_PURCHASE_CONFIRMATION_POPUP, new Dictionary<string, object> {
      { BasePurchaseConfirmationPopup.SELECTED_PONY_ID_KEY, pony }, { BasePurchaseConfirmationPopup.PURCHASE_COST_KEY, "30" },
      { BasePurchaseConfirmationPopup.CURRENCY_TYPE_KEY, typeof(GemCurrency).ToString() } }));
    ((UIButton)Flow.CurrentView.Get("m_PurchaseButton")).OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "OPEN_SADDLEBAG_PONIES"));
    Assert.Equal(ePocketPonyId.NONE, UpsellUtilities.Instance.CurrentUpsellPony);
    Assert.Equal(10, GemCurrencyManager.GetFundsAmount());
  }

  [Fact] // E12: the limited-time offer banner (its clock started, as the code opening it would) counts down; it stays unpaid, and
  // leaves to the map at its end
  public void Offer_banner_is_never_paid_here_and_leaves_to_the_map_when_the_offer_ends()
  {
    // The offer's start is saved at the current time, so the banner's clock begins with one hour
    // left.
    DateTime now = DateTime.Now;
    TimeUtilities.CurrentTime = now;
    LimitedTimeOfferManager.Instance.SaveLimitedTimeOfferStart();
    // BANNER_TYPE selects the limited-time banner, showing pack LIMITED_TIME_OFFER_1 with 500
    // bits; two frames let the timer draw.
    Assert.True(Go("GO_TO_BANNER_UPSELL", new Dictionary<string, object> { { UpsellBannerView.BANNER_TYPE, BannerUpsellVisuals.eBannerType.LIMITED_TIME_OFFER } }));
    BannerUpsellVisuals visuals = Flow.CurrentView.GetComponent<BannerUpsellVisuals>();
    Assert.Equal("LIMITED_TIME_OFFER_1", ((BitsAndGemsStorePack)visuals.Get("m_StorePack")).PackName);
    Assert.Equal("500", ((LocalizedText)visuals.Get("m_BitsAmount")).CurrentText);
    Frames(2);
    Assert.Equal("01:00:00", ((BoundedText)visuals.Get("m_Timer")).GetComponent<TextMesh>().text);

    // Passing the age gate here does not pay: the banner stays, no gems come and the user is not
    // counted as paid.
    Flow.CurrentView.GetComponentInChildren<PocketPoniesStorePackController>().OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Top == "DIALOG_PROMPT" && !Flow.IsBusy));
    AnswerDialog(true);
    Frames(30);
    Assert.Equal("UPSELL_BANNER_POPUP", Top);
    Assert.Equal(0, GemCurrencyManager.GetFundsAmount());
    Assert.False(StoreUtilities.IsPaidUser());

    // 59:58 in, two frames show two seconds left; a second past the hour the flow goes to the map.
    TimeUtilities.CurrentTime = now.AddMinutes(59).AddSeconds(58);
    Frames(2);
    Assert.Equal("00:00:02", ((BoundedText)visuals.Get("m_Timer")).GetComponent<TextMesh>().text);
    TimeUtilities.CurrentTime = now.AddMinutes(60).AddSeconds(1);
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "GO_TO_MAP"));
  }

  [Fact] // E12 rules: the one-time offer shows its pack's amounts, is marked seen, and "No thanks" leaves to the map
  public void One_time_offer_is_marked_seen_and_no_thanks_leaves_to_the_map()
  {
    // With this flag set the banner shows the one-time offer; opening it clears the flag and marks
    // the offer seen.
    SaveManager.Instance.TriggerOneTimeUpsellOnRelaunch = true;
    Assert.True(Go("GO_TO_BANNER_UPSELL"));
    BannerUpsellVisuals visuals = Flow.CurrentView.GetComponent<BannerUpsellVisuals>();
    Assert.Equal("ONE_TIME_OFFER", ((BitsAndGemsStorePack)visuals.Get("m_StorePack")).PackName);
    // This pack shows 1000 bits and its buy button's discount tag.
    Assert.Equal("1000", ((LocalizedText)visuals.Get("m_BitsAmount")).CurrentText);
    Assert.True(((GameObject)visuals.Get("m_PurchaseButton")).GetComponent<PocketPoniesStorePackController>().DiscountTag.activeSelf);
    Assert.False(SaveManager.Instance.TriggerOneTimeUpsellOnRelaunch);
    Assert.True(SaveManager.Instance.HasSeenOneTimeOfferPopupRecently);

    ((UIButton)Flow.CurrentView.Get("m_NoThanksButton")).OnButtonFire();
    // No thanks fires GO_TO_MAP at once, with no wait needed.
    Assert.Equal("GO_TO_MAP", Flow.LastUsedActionKey);
  }

  [Fact] // E12 rules: an age gate cancelled over the banner closes the banner
  public void A_cancelled_age_gate_closes_the_offer_banner()
  {
    SaveManager.Instance.TriggerOneTimeUpsellOnRelaunch = true;
    Assert.True(Go("GO_TO_BANNER_UPSELL"));
    // The age gate is cancelled over the banner; the wait holds until neither the dialog nor the
    // banner is on top.
    Flow.CurrentView.GetComponentInChildren<PocketPoniesStorePackController>().OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Top == "DIALOG_PROMPT" && !Flow.IsBusy));
    AnswerDialog(false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Top != "DIALOG_PROMPT" && Top != "UPSELL_BANNER_POPUP"));
  }

  [Fact] // E13: a boost pack bought with bits flies its boost to the bottle with touches held until the overlay fades out
  public void Boost_purchase_plays_its_sequence_and_gives_touches_back()
  {
    BoostStorePack pack = Scenes.BoostPack();
    // One frame lets the new pack's components start before buying.
    Frames(1);
    // Buying gives three HP boosts and stops touch handling while the sequence runs under the
    // currency VFX manager with three children.
    pack.PurchasePack();
    Assert.Equal(3, BoostCurrencyManager.GetFundsAmount(eBoostType.HP));
    Assert.False(TouchManager.Instance.IsHandlingTouches);
    Transform sequence = CurrencyVFXManager.Instance.GetComponentInChildren<BoostSequence>().transform;
    Assert.Equal(3, sequence.childCount);
    // Touches come back only after the overlay fades, within 900 frames; by then one child is gone
    // and the sequence sits at x -2000.
    Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches, 900));
    Assert.Equal(2, sequence.childCount);
    Assert.Equal(-2000f, sequence.position.x);
  }

  /// <summary>What the scene files hold: the store with its pack groups, the popups' buttons and parts.</summary>
  internal static class Scenes
  {
    /// <summary>
    /// Runs on every scene load while subscribed: the first root object holds the view, whose
    /// fields are filled by scene name; other scenes are left alone.
    /// </summary>
    public static void Wire(Scene scene, LoadSceneMode mode)
    {
      GameObject root = scene.GetRootGameObjects()[0];
      switch (scene.name)
      {
        case "SaddlebagStoreTabView": Store(root.GetComponent<SaddlebagStoreTabView>()); break;
        case "BasePurchaseConfirmationPopup": root.GetComponent<View>().Set("m_PurchaseButton", Child<TwoSpriteUIButton>(root.transform, "Buy")); break;
        case "UpsellView": Upsell(root.GetComponent<UpsellView>()); break;
        case "UpsellBannerView": Banner(root.GetComponent<UpsellBannerView>()); break;
        case "UpsellPonyPopupView": PonyPopup(root.GetComponent<UpsellPonyPopupView>()); break;
        // Confirm at x -200 and Cancel at x 200, each 200 wide, so their colliders span -300 to
        // -100 and 100 to 300 and a tap lands on one only.
        case "DialogPromptView": root.GetComponent<View>().Set("m_ConfirmButton", Button(root.transform, "Confirm", -200)).Set("m_CancelButton", Button(root.transform, "Cancel", 200)); break;
      }
    }

    /// <summary>A dialog's button: its collider, 200 units square, that far along x.</summary>
    static GameObject Button(Transform dialog, string name, float x)
    {
      // A UIButton child placed along x with a 200 by 200 BoxCollider2D for taps to hit.
      UIButton button = Child<UIButton>(dialog, name);
      button.transform.localPosition = new Vector3(x, 0, 0);
      button.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
      return button.gameObject;
    }

    /// <summary>
    /// Creates a named child under the parent and returns the component added to it.
    /// </summary>
    static T Child<T>(Transform parent, string name) where T : Component
    {
      GameObject go = new GameObject(name);
      go.transform.SetParent(parent);
      return go.AddComponent<T>();
    }

    /// <summary>
    /// Builds the store hierarchy: scaler, a scroller with a 300-unit view, and the content
    /// collider it scrolls, then three groups in the order Bits, Gems, Boxes.
    /// </summary>
    static void Store(SaddlebagStoreTabView store)
    {
      ScaleByDeviceAspect scaler = Child<ScaleByDeviceAspect>(store.transform, "Scaler");
      ExtendedScrollableView scroller = Child<ExtendedScrollableView>(scaler.transform, "Scroller").Set("m_ViewHeight", 300f);
      BoxCollider content = Child<BoxCollider>(scroller.transform, "Content");
      scroller.m_ScrollingObject = content.gameObject;
      store.Set("m_Scaler", scaler).Set("m_Scroller", scroller).Set("m_Collider", content);
      AddGroup(store, content.transform, "Bits", Pack<BitStorePack>(store, "BitPack_Small", 3, false, true));
      AddGroup(store, content.transform, "Gems", Pack<GemStorePack>(store, "GemPack_Small", 3, false, true));
      // Boxes gets four one-size COMMON box packs with bit buttons; Bits and Gems get one
      // three-size pack each with a real-money button.
      AddGroup(store, content.transform, "Boxes", Enumerable.Range(0, 4).Select(i => Pack<MysteryBoxSingleStorePack>(store, "MysteryBox_Common", 1, true, false).Set("m_BoxType", "COMMON")).ToArray());
    }

    static void AddGroup(SaddlebagStoreTabView store, Transform content, string name, params SaddleBagStorePack[] packs)
    {
      // Each pack is moved under the group and listed in order; the group is then appended to the
      // store's ordered groups.
      PackGroupController group = Child<PackGroupController>(content, name);
      foreach (SaddleBagStorePack pack in packs)
      {
        pack.transform.SetParent(group.transform);
        group.AddTo("m_OrderedPacks", pack);
      }
      store.AddTo("m_OrderedPackGroups", group);
    }

    /// <summary>A pack 100 units square, with a bit button (a cost label under it) or a real-money buy button.</summary>
    static T Pack<T>(SubjectObserver listener, string packName, int size, bool bitButton, bool buyButton) where T : SaddleBagStorePack
    {
      GameObject go = new GameObject(packName);
      // The renderer's 100 by 100 bounds give the pack its size.
      go.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(100, 100, 0));
      T pack = go.AddComponent<T>().Set("m_PackName", packName).Set("m_PackSize", size);
      // The listener passed in is the store, so the pack reports to it.
      pack.AddTo("m_Listeners", listener);
      if (bitButton)
      {
        BitPurchaseButton button = Child<BitPurchaseButton>(go.transform, "BitButton");
        Child<BoundedText>(button.transform, "Cost");
        pack.Set("m_BitButton", button);
      }
      if (buyButton)
      {
        // A buy button keyed by the pack name, with its price texts and a discount tag object.
        PocketPoniesStorePackController buy = Child<PocketPoniesStorePackController>(go.transform, "BuyButton").Set("m_PackName", packName)
          .Set("m_PriceText", Child<BoundedText>(go.transform, "Price")).Set("m_OriginalPriceText", Child<BoundedText>(go.transform, "OriginalPrice"))
          .Set("m_DiscountTag", new GameObject("Discount"));
        pack.Set("m_BuyButton", buy);
      }
      return pack;
    }

    /// <summary>A boost pack on a bottle of HP boosts, as the store's boost section holds it.</summary>
    public static BoostStorePack BoostPack()
    {
      // A bottle child with an animator holding HP_Idle and HP_Empty clips and a sprite material,
      // under a SaddlebagBoost keyed HP with a text counter.
      GameObject go = new GameObject("BoostPack_HP");
      GameObject bottle = new GameObject("Bottle");
      bottle.transform.SetParent(go.transform);
      bottle.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Bottle",
        new AnimationClip { name = "HP_Idle", length = 1f }, new AnimationClip { name = "HP_Empty", length = 1f });
      bottle.AddComponent<PelviMex>();
      bottle.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
      SaddlebagBoost boost = go.AddComponent<SaddlebagBoost>().Set("m_Key", "HP").Set("m_Counter", Child<TextMeshPro>(go.transform, "Counter"));
      return go.AddComponent<BoostStorePack>().Set("m_PackName", "BoostPack_HP").Set("m_BoostItem", boost);
    }

    static void Upsell(UpsellView view)
    {
      MeshRenderer screenshot = Child<MeshRenderer>(view.transform, "Screenshot");
      screenshot.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
      view.Set("m_ScreenshotRenderer", screenshot)
        .Set("m_IntroTimeline", Timeline(view.transform, "Intro")).Set("m_OutroTimeline", Timeline(view.transform, "Outro"))
        .Set("m_TwilightSprite", Child<AlriLix>(view.transform, "Twilight")).Set("m_TitleText", Child<LocalizedText>(view.transform, "Title"))
        .Set("m_BubbleText", Child<LocalizedText>(view.transform, "Bubble")).Set("m_ButtonText", Child<LocalizedText>(view.transform, "ButtonText"))
        .Set("m_CircleContentRoots", new GameObject[0]).Set("m_BackgroundCloseButton", Child<UIButton>(view.transform, "Background"));
      UIButton[] ok = { Child<UIButton>(view.transform, "OkBits"), Child<UIButton>(view.transform, "OkGems") };
      // UpsellPopupInfo is a non-public nested type, so its two entries are built by reflection:
      // INSUFFICIENT_BITS with OK button 0 and INSUFFICIENT_GEMS with OK button 1, the indexes the
      // upsell test taps.
      Type info = typeof(UpsellView).GetNestedType("UpsellPopupInfo", System.Reflection.BindingFlags.NonPublic);
      Array infos = Array.CreateInstance(info, 2);
      infos.SetValue(Wiring.Make(typeof(UpsellView), "UpsellPopupInfo", "UpsellType", UpsellView.eUpsellType.INSUFFICIENT_BITS, "OkButton", ok[0]), 0);
      infos.SetValue(Wiring.Make(typeof(UpsellView), "UpsellPopupInfo", "UpsellType", UpsellView.eUpsellType.INSUFFICIENT_GEMS, "OkButton", ok[1]), 1);
      view.Set("m_OkButtons", ok).Set("m_UpsellInfos", infos);
    }

    static TimelineAnimationStarter Timeline(Transform parent, string name)
    {
      TimelineAnimationStarter timeline = Child<TimelineAnimationStarter>(parent, name);
      // The starter gets a PlayableDirector on its own object.
      return timeline.Set("m_Director", timeline.gameObject.AddComponent<UnityEngine.Playables.PlayableDirector>());
    }

    static void PonyPopup(UpsellPonyPopupView view)
    {
      UpsellPonyPopup popup = Child<UpsellPonyPopup>(view.transform, "Popup");
      // The popup gets a display pony; Wiring.Fill then fills its remaining fields.
      Wiring.Fill(popup.Set("m_Pony", ScreensScene.Pony<DisplayPony>(popup.transform)));
      MultiShadowTextOutline name = (MultiShadowTextOutline)popup.Get("m_PonyName");
      // A shadow child under the pony name, whose colour the popup test reads.
      name.ShadowComponents.Add(new MultiShadowTextOutline.ShadowComponent { ShadowObject = Child<TextMesh>(name.transform, "Shadow").gameObject });
      // An opening animation of 0.5 on its own child.
      view.Set("m_Popup", popup).Set("m_OpeningAnimation", Child<UpsellPonyPopupOpening>(view.transform, "Opening").Set("m_AnimationTime", 0.5f));
    }

    static void Banner(UpsellBannerView view)
    {
      // Visuals go on the view itself, with each of the four texts as a separate child.
      BannerUpsellVisuals visuals = view.gameObject.AddComponent<BannerUpsellVisuals>();
      foreach (string text in new[] { "m_OneTimeTitle", "m_LimitedTimeOfferTitle", "m_GemsAmount", "m_BitsAmount" })
        visuals.Set(text, Child<MultiShadowTextOutline>(view.transform, text));
      GameObject buy = new GameObject("m_PurchaseButton");
      buy.transform.SetParent(view.transform);
      // One purchase button object carries both the pack controller and the bits-and-gems pack;
      // the view's buy button is that pack.
      visuals.Set("m_PurchaseButton", buy).Set("m_PackController", buy.AddComponent<PocketPoniesStorePackController>()).Set("m_StorePack", buy.AddComponent<BitsAndGemsStorePack>());
      Wiring.Fill(visuals);
      Wiring.Fill(visuals.Get("m_PackController") as Component);
      view.Set("m_UpsellVisuals", visuals).Set("m_BuyButton", visuals.Get("m_StorePack")).Set("m_NoThanksButton", Child<UIButton>(view.transform, "NoThanks"));
    }
  }
}
