/*
 * Tests components on objects built by hand. Each test makes GameObjects with the sprite, renderer
 * or camera the component reads, sets its private fields by name through Wiring.Set, calls it
 * directly, and checks sprite names, materials, colours and active flags. Only the button test
 * launches the flow and runs frames, because its action changes the flow's current view.
 */
using System.Collections.Generic;
using PocketPonies.Utilities;
using UnityEngine;
using Xunit;

/// <summary>
/// V15 unavailable pony, V16 two-sprite button, V18 colour ramping: the components on objects built as a
/// scene would build them; the button's action goes through the game's flow.
/// </summary>
public class ColourButtonTests : GameTest
{
  static AlriLix Sprite(string name)
  {
    AlriLix sprite = new GameObject(name).AddComponent<AlriLix>();
    sprite.MeshRenderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
    return sprite;
  }

  [Fact]
  public void TwoSpriteButtonFollowsItsStatesAndTriggersItsAction()
  {
    // The flow starts on DIALOG_PROMPT and runs 10 frames, so it has a current view before the
    // button sends its action key.
    FlowManager.Instance.Launch("XML/Flow", "DIALOG_PROMPT");
    Frames(10);
    TwoSpriteUIButton button = new GameObject("Button").AddComponent<TwoSpriteUIButton>();
    button.m_Sprite = Sprite("Main");
    AlriLix second = Sprite("Second");
    Wiring.Set(button, "m_SecondarySprite", second);
    Wiring.Set(button, "m_SpriteDownName", "btn_down");
    Wiring.Set(button, "m_ButtonUpName", "icon_up");
    Wiring.Set(button, "m_ButtonDownName", "icon_down");
    Wiring.Set(button, "m_ButtonDisableName", "icon_off");
    Wiring.Set(button, "m_UseAction", true);
    Wiring.Set(button, "m_ActionKey", "GO_TO_UPSELL_POPUP");

    // While the button is enabled, a press is accepted and both sprites take their down names.
    Assert.True(button.OnButtonDown());
    Assert.Equal("btn_down", button.m_Sprite.SpriteName);
    Assert.Equal("icon_down", second.SpriteName);
    button.OnButtonCancel();
    Assert.Equal("icon_up", second.SpriteName);
    // Disabling shows the secondary sprite's off name, and a press after that is refused without
    // changing it.
    button.SetEnabled(false);
    Assert.Equal("icon_off", second.SpriteName);
    Assert.False(button.OnButtonDown());
    Assert.Equal("icon_off", second.SpriteName);

    button.SetEnabled(true);
    int fired = 0;
    button.ButtonFiredResponse += () => fired++;
    // One fire calls the response exactly once and returns the secondary sprite to its up name;
    // after 10 frames the flow is on the upsell view under the GO_TO_UPSELL_POPUP key.
    button.OnButtonFire();
    Frames(10);
    Assert.Equal(1, fired);
    Assert.Equal("icon_up", second.SpriteName);
    Assert.Equal("GO_TO_UPSELL_POPUP", FlowManager.Instance.LastUsedActionKey);
    Assert.IsType<PocketPonies.Upsell.UpsellView>(FlowManager.Instance.CurrentView);
  }

  [Fact]
  public void SafeMaterialSwitchKeepsTheSpritesMaterial()
  {
    AlriLix sprite = Sprite("Ramped");
    // The one-argument CreateMaterial gives a ramped material that the sprite then uses, and the
    // switches must change only the sprite name.
    Material ramped = ColourRamping.CreateMaterial(sprite.MeshRenderer.sharedMaterial);
    sprite.MeshRenderer.sharedMaterial = ramped;
    SafeMaterialUIButton.SafeMaterialSwitch(sprite, "icon");
    SafeMaterialUIButton.SafeMaterialSwitch(sprite, "");
    Assert.Equal("icon", sprite.SpriteName);
    Assert.Same(ramped, sprite.MeshRenderer.sharedMaterial);
  }

  [Fact]
  public void ColourRampCopiesTheMaterialWithTheRampShader()
  {
    Material original = new Material(Shader.Find("Sprites/Default"));
    Texture oldRamp = new Texture2D(8, 1), ramp = new Texture2D(8, 1);
    original.SetTexture(ColourRamping.RAMP_TEXTURE_PROPERTY, oldRamp);

    // The copy gets the gradient shader and the new ramp, while the original keeps its own shader
    // and its old ramp.
    Material copy = ColourRamping.CreateMaterial(original, ramp, ColourRamping.eRampingShader.GRADIENT);
    Assert.NotSame(original, copy);
    Assert.Equal("Pocket Ponies/Color Ramp Alpha Multi Gradient", copy.shader.name);
    Assert.Same(ramp, copy.GetTexture(ColourRamping.RAMP_TEXTURE_PROPERTY));
    Assert.Same(oldRamp, original.GetTexture(ColourRamping.RAMP_TEXTURE_PROPERTY));
    Assert.Equal("Sprites/Default", original.shader.name);

    // With a null ramp, the copy keeps the ramp texture the original already had.
    Material anim = ColourRamping.CreateMaterial(original, null, ColourRamping.eRampingShader.SPRITE_ANIM);
    Assert.Equal("Pocket Ponies/Color Ramp Alpha Multi", anim.shader.name);
    Assert.Same(oldRamp, anim.GetTexture(ColourRamping.RAMP_TEXTURE_PROPERTY));
    Assert.Null(ColourRamping.CreateMaterial(null));
  }

  [Fact]
  public void ElementColourGoesToTaggedSpritesOnly()
  {
    AlriLix tagged = Sprite("Tagged"), plain = Sprite("Plain");
    tagged.tag = ColourRamping.COLOUR_RAMP_TAG;
    tagged.color = new Color(0.2f, 0f, 0.4f, 0.5f);
    ColourRamping.SetSpriteElementColour(new List<AlriLix> { tagged, plain }, eElementId.PROTECT);
    // Only green changes on the tagged sprite; its red, blue and alpha stay as set.
    Assert.Equal(new Color(0.2f, 0.9375f, 0.4f, 0.5f), tagged.color);
    Assert.Equal(0.0625f, plain.color.g, 4);
  }

  [Fact]
  public void UnavailablePonyHidesItsEffectsAndRestoresThePony()
  {
    GameObject effectObject = new GameObject("UnavailablePony");
    UnavailablePonyEffect effect = effectObject.AddComponent<UnavailablePonyEffect>();
    Camera camera = new GameObject("OverlayCamera").AddComponent<Camera>();
    Renderer overlay = Sprite("Overlay").MeshRenderer;
    GameObject anchor = new GameObject("VFX");
    Renderer vfx = anchor.AddComponent<MeshRenderer>();
    Wiring.Set(effect, "m_OverlayCamera", camera);
    Wiring.Set(effect, "m_OverlayRenderer", overlay);
    Wiring.Set(effect, "m_VFXTargetAnchors", new List<GameObject> { anchor });
    Renderer hidden = new GameObject("PonyHidden").AddComponent<MeshRenderer>();
    Renderer shown = new GameObject("PonyShown").AddComponent<MeshRenderer>();
    hidden.enabled = false;

    // The effect object starts inactive, which shows that enabling the effect switches it on.
    effectObject.SetActive(false);
    effect.SetEnabled(true, new List<Renderer> { hidden, shown });
    Assert.True(effect.IsEnabled);
    Assert.True(effectObject.activeSelf);
    // Enabling switches the VFX anchors off but leaves the pony renderers' own enabled flags as
    // they were.
    Assert.False(anchor.activeSelf);
    Assert.False(hidden.enabled);
    Assert.True(shown.enabled);
    Assert.Null(camera.targetTexture);
    Assert.IsType<RenderTexture>(overlay.sharedMaterial.mainTexture);
    Assert.Equal(0, vfx.gameObject.layer);

    // Reset switches the anchors back on; disabling with a null list is accepted and switches the
    // effect object off.
    effect.Reset();
    Assert.True(anchor.activeSelf);
    effect.SetEnabled(false, null);
    Assert.False(effect.IsEnabled);
    Assert.False(effectObject.activeSelf);
  }
}
