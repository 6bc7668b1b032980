using TelraTia.BelnoTra.Animations;
using TelraTia.BelnoTra.Views.Dialogs;
using PocketPonies.Utilities;
using UI.Animations;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Debug functionality that is specific to the title scene.
/// </summary>
public class MainMenuDebugging : MonoBehaviour
{
	#region EDITOR_SERIALIZED_FIELDS

	[SerializeField]
	private InputField m_RandomSeedInput = null;

	#endregion


	#region MONOBEHAVIOUR

	private void Awake()
	{
		// The input shows the current seed id when the title scene loads.
		m_RandomSeedInput.text = GameSeed.GetUniqueId();
	}

	#endregion

	#region PUBLIC_METHODS

	/// <summary>
	/// Reset the saved game and the cloud storage
	/// </summary>
	public void Debug_ResetGame()
	{
		// The local save is cleared before cloud storage so neither restores the other in this
		// session.
		SaveUtilities.ResetGame();
		SaveManager.Instance.DebugClearCloudStorage();
		// The player is told to close the app because the game running in memory still holds the
		// old progress.
		ShowMessageBox("Please close the application Immediately", "Cloud Account Reset");
	}

	/// <summary>
	/// Set the unique ID.
	/// </summary>
	public void Debug_SetUniqueId()
	{
		// Set the unique id.
		GameSeed.SetUniqueId(m_RandomSeedInput.text);
	}

	/// <summary>
	/// Reset the unique ID.
	/// </summary>
	public void Debug_ResetUniqueId()
	{
		GameSeed.ResetUniqueId();
	}

	#endregion

	#region HELPER_METHODS

	/// <summary>
	/// Display a message box popup.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="title">Title.</param>
	/// <param name="isLocalized">Whether the texts are localization keys.</param>
	private static void ShowMessageBox(string message, string title = "", bool isLocalized = false)
	{
		var dialog = new DialogBuilder();
		dialog.IsLocalized = isLocalized;
		dialog.ConfirmButtonText = "OK";
		dialog.TitleText = title;
		dialog.MessageText = message;
		// Both confirm and cancel trigger the same CLOSE action, so dismissing the box always
		// leads to the same flow step.
		dialog.Confirmed += () =>
		{
			FlowManager.Instance.TriggerAction("CLOSE");
		};
		dialog.Cancelled += () =>
		{
			FlowManager.Instance.TriggerAction("CLOSE");
		};
		dialog.ShowDialog();
	}

	#endregion
}
