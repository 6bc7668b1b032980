/*
 * Extends UIButton with a second sprite that follows the button's state: the down sprite on an
 * accepted press, the up sprite on release, cancel, fire, enable and visual refresh, and the
 * disable sprite when disabled. When m_UseSafeMaterial is set, every sprite switch, primary, icon
 * or secondary, goes through SafeMaterialUIButton.SafeMaterialSwitch instead of the normal path.
 * On fire it can also trigger the flow action named by m_ActionKey through FlowManager, loaded
 * additively.
 */
using UnityEngine;

public class TwoSpriteUIButton : UIButton
{
    //***** MEMBERS **********************************************************

    [SerializeField]
    [Header("Action UI Button")]
    private bool m_UseAction = false;
    [Header("Secondary Sprite")]
    [SerializeField]
    protected AlriLix m_SecondarySprite = null;
    [SerializeField]
    private string m_ButtonUpName = null;
    [SerializeField]
    private string m_ButtonDownName = null;
    [SerializeField]
    private string m_ButtonDisableName = null;
    [SerializeField]
    [Header("Safe Material")]
    private bool m_UseSafeMaterial = false;

    //***** PROPERTIES *******************************************************

    public string SecondSpriteButtonUpName
    {
        get { return m_ButtonUpName; }
        set { m_ButtonUpName = value; }
    }

    public string SecondSpriteButtonDownName
    {
        get { return m_ButtonDownName; }
        set { m_ButtonDownName = value; }
    }

    //***** METHODS **********************************************************

    public override void SwitchSprite(string name)
    {
        if (m_UseSafeMaterial == true)
        {
            SafeMaterialUIButton.SafeMaterialSwitch(m_Sprite, name);
        }
        else
        {
            base.SwitchSprite(name);
        }
    }

    public override void SwitchIconSprite(string name)
    {
        if (m_UseSafeMaterial == true)
        {
            SafeMaterialUIButton.SafeMaterialSwitch(m_IconSprite, name);
        }
        else
        {
            base.SwitchIconSprite(name);
        }
    }

    /// <summary>
    /// The down sprite is shown only when the base reports that the press was accepted.
    /// </summary>
    public override bool OnButtonDown()
    {
        bool buttonDown = base.OnButtonDown();
        if (buttonDown == true)
        {
            SetSecondarySprite(m_ButtonDownName);
        }

        return buttonDown;
    }

    /// <summary>
    /// The secondary sprite is reset before the base handling runs.
    /// </summary>
    public override void OnButtonUp()
    {
        SetSecondarySprite(m_ButtonUpName);
        base.OnButtonUp();
    }

    public override void OnButtonCancel()
    {
        SetSecondarySprite(m_ButtonUpName);
        base.OnButtonCancel();
    }

    public override void OnButtonFire()
    {
        SetSecondarySprite(m_ButtonUpName);
        base.OnButtonFire();

        // Runs after the base fire and needs both m_UseAction and a non-empty m_ActionKey.
        if (m_UseAction == true
           && string.IsNullOrEmpty(m_ActionKey) == false)
        {
            FlowManager.Instance.TriggerAction(m_ActionKey, null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
    }

    /// <summary>
    /// m_IsEnabled is read after base.SetEnabled, so the sprite matches the state the base actually
    /// set.
    /// </summary>
    public override void SetEnabled(bool isEnabled)
    {
        base.SetEnabled(isEnabled);

        if (m_IsEnabled == true)
        {
            SetSecondarySprite(m_ButtonUpName);
        }
        else
        {
            SetSecondarySprite(m_ButtonDisableName);
        }
    }

    public override void RefreshVisualStartState()
    {
        base.RefreshVisualStartState();
        SetSecondarySprite(m_ButtonUpName);
    }

    /// <summary>
    /// On the normal path a null or empty name leaves the sprite unchanged, so an unset state name
    /// is skipped; the safe-material path passes the name through unchecked.
    /// </summary>
    protected virtual void SetSecondarySprite(string spriteName)
    {
        if (m_UseSafeMaterial == true)
        {
            SafeMaterialUIButton.SafeMaterialSwitch(m_SecondarySprite, spriteName);
        }
        else if (string.IsNullOrEmpty(spriteName) == false)
        {
            m_SecondarySprite.SwitchSprite(spriteName);
        }
    }
}
