using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.BelnoTra.Views.Dialogs
{
  /// <summary>
  /// The DIALOG_PROMPT popup: shows a DialogBuilder's texts (localized when they are keys); a button shows only when it has a text.
  /// Its buttons raise the builder's callbacks (the view hears their fires while it is open), and closing it raises Closed.
  /// </summary>
  public class DialogPromptView : PopupView
  {
    [SerializeField]
    private TextMesh m_TitleText;
    [SerializeField]
    private TextMesh m_MessageText;
    [SerializeField]
    private GameObject m_ConfirmButton;
    [SerializeField]
    private GameObject m_CancelButton;

    private DialogBuilder m_Builder;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
      base.OnViewLoaded(parameters);

      object builder;
      m_Builder = parameters.TryGetValue(DialogBuilder.PARAMETER_DIALOG_BUILDER, out builder) ? builder as DialogBuilder : new DialogBuilder();

      SetText(m_TitleText, Text(m_Builder.TitleText));
      SetText(m_MessageText, Text(m_Builder.MessageText));
      SetButton(m_ConfirmButton, Text(m_Builder.ConfirmButtonText));
      SetButton(m_CancelButton, Text(m_Builder.CancelButtonText));
      Listen(m_ConfirmButton, OnConfirmButton, true);
      Listen(m_CancelButton, OnCancelButton, true);
    }

    /// <summary>
    /// The builder's text, localized when the builder holds keys.
    /// </summary>
    private string Text(string text)
    {
      return m_Builder.IsLocalized && !string.IsNullOrEmpty(text) ? LocalizationManager.Instance.GetLocalizedString(text) : text;
    }

    public override void CloseView(Dictionary<string, object> parameters)
    {
      Listen(m_ConfirmButton, OnConfirmButton, false);
      Listen(m_CancelButton, OnCancelButton, false);
      m_Builder.Close();
      base.CloseView(parameters);
    }

    /// <summary>
    /// The confirm button's handler.
    /// </summary>
    public void OnConfirmButton()
    {
      m_Builder.Confirm();
    }

    /// <summary>
    /// The cancel button's handler.
    /// </summary>
    public void OnCancelButton()
    {
      m_Builder.Cancel();
    }

    private static void SetText(TextMesh textMesh, string text)
    {
      if (textMesh != null)
      {
        textMesh.text = text ?? string.Empty;
      }
    }

    /// <summary>
    /// Joins the fires of the button's UIButton to the handler, or parts them.
    /// </summary>
    private static void Listen(GameObject button, UIButtonResponse handler, bool isListening)
    {
      UIButton uiButton = button != null ? button.GetComponent<UIButton>() : null;
      if (uiButton != null)
      {
        uiButton.ButtonFiredResponse -= handler;
        if (isListening)
        {
          uiButton.ButtonFiredResponse += handler;
        }
      }
    }

    private static void SetButton(GameObject button, string text)
    {
      if (button != null)
      {
        button.SetActive(!string.IsNullOrEmpty(text));
        SetText(button.GetComponentInChildren<TextMesh>(), text);
      }
    }
  }
}
