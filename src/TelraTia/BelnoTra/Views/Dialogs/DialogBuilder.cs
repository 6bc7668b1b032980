using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace TelraTia.BelnoTra.Views.Dialogs
{
  /// <summary>
  /// Describes a message box (texts and button callbacks) and shows it as the DIALOG_PROMPT popup.
  /// </summary>
  public class DialogBuilder
  {
    public const string ACTION_SHOW_DIALOG = "GO_TO_DIALOG_PROMPT";
    public const string PARAMETER_DIALOG_BUILDER = "DialogBuilder";

    public string MessageText { get; set; }
    public string TitleText { get; set; }
    public string ConfirmButtonText { get; set; }
    public string CancelButtonText { get; set; }

    /// <summary>
    /// Whether the texts are localization keys (the dialog shows their localized strings).
    /// </summary>
    public bool IsLocalized { get; set; }

    public event Action Confirmed;
    public event Action Cancelled;
    public event Action Closed;

    /// <summary>
    /// Opens the dialog view with this builder as its parameter; false when the flow refuses.
    /// </summary>
    public bool ShowDialog()
    {
      Dictionary<string, object> parameters = new Dictionary<string, object> { { PARAMETER_DIALOG_BUILDER, this } };
      return FlowManager.Instance.TriggerAction(ACTION_SHOW_DIALOG, parameters, null, LoadSceneMode.Additive);
    }

    internal void Confirm()
    {
      if (Confirmed != null)
      {
        Confirmed();
      }
    }

    internal void Cancel()
    {
      if (Cancelled != null)
      {
        Cancelled();
      }
    }

    internal void Close()
    {
      if (Closed != null)
      {
        Closed();
      }
    }
  }
}
