using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
  /// <summary> Controls the creation and display of all dialog bubbles on the character dialog. </summary>
  public class DialogBubbleController : MonoBehaviour
  {
    //Constants

    private const float END_SEQUENCE_MOVE_UP_AMOUNT = 1500;
    private const string FTUX_SHOW_GAMEBOARD_LOCALIZATION_KEY = "TWILIGHT_FTUX_STAGE1_START_LINE2";

    //Static ReadOnly

    private static readonly Vector3 OFFSET_PER_INDEX = new Vector3(0, 0, -0.5f);

    //Actions

    private Action<Action> m_OnGameBoardDialogPlay;

    public Action<Action> OnGameBoardDialogPlay { get { return m_OnGameBoardDialogPlay; } set { m_OnGameBoardDialogPlay = value; } }

    //Events
    private Action m_OnDone;

    //SerializedFields

    //Dialog Bubble
    [Header("Dialog Bubble")]
    [SerializeField]
    private DialogBubble m_BaseBubble;
    [SerializeField]
    private AudioClip m_BubbleShowSFX;
    private int m_CurrentBubbleIndex;

    //Sequence
    [Header("Sequence")]
    [SerializeField]
    private Transform m_OffscreenAnchor;
    [SerializeField]
    private Transform m_BubbleAnchor;
    [SerializeField]
    private float m_SpaceBetweenBubbles;

    //Private Vars

    private List<DialogBubble> m_DialogBubbles = new List<DialogBubble>();
    private DialogObject m_DialogObject;
    private TelraTia.CyteTec.PelviMex m_NPC;
    private bool m_HasRevealedBoard;
    private FlowManager.BackButtonPressed m_PreviousBackButtonAction;

    /// <summary> Initializes the controller and its bubbles. </summary>
    /// <param name="dialogObject"> The dialog to display. </param>
    /// <param name="npc"> The animator of the current NPC. </param>
    /// <param name="onBubbleTextShown"> The callback to use when a bubble shows. </param>
    public void Initialize(DialogObject dialogObject, TelraTia.CyteTec.PelviMex npc, Action onBubbleTextShown)
    {
      m_DialogObject = dialogObject;
      m_NPC = npc;
      m_CurrentBubbleIndex = 0;
      m_DialogBubbles.Clear();
      // Back is routed to advance the dialog; the previous handler is restored after the last
      // bubble.
      m_PreviousBackButtonAction = FlowManager.Instance.OnBackButtonPressed;
      FlowManager.Instance.OnBackButtonPressed = TryShowNextBubble;
      DialogBubble bubble = null;
      for (int i = 0; i < m_DialogObject.DialogPairs.Length; i++)
      {
        // The first pair's animation plays at once so the NPC is animated before StartDialog shows
        // anything.
        if (i == 0 && m_NPC.HasAnimation(m_DialogObject.DialogPairs[i].AnimationName))
        {
          m_NPC.Play(m_DialogObject.DialogPairs[i].AnimationName, CharacterDialogContext.ANIMATION_PROPERTIES);
        }

        bubble = Instantiate(m_BaseBubble);
        bubble.transform.parent = m_OffscreenAnchor;

        Vector3 offset = Vector3.zero;
        // Each later bubble sits 0.5 units closer to the camera on z, so bubble 3 is at z -1.5 and
        // draws over earlier ones.
        offset += (OFFSET_PER_INDEX * i);
        bubble.transform.localPosition = offset;
        bubble.Initialize(i, m_DialogObject.TextColor, m_DialogObject.DialogPairs[i].LocalizedKey, m_DialogObject.DialogPairs[i].VOKey, m_BubbleAnchor.transform.position.y, OnBubbleNextButtonPressed, onBubbleTextShown);
        m_DialogBubbles.Add(bubble);
      }
    }

    /// <summary> Starts showing the dialog bubbles. </summary>
    /// <param name="onDone"> The callback to use when the dialog is done. </param>
    public void StartDialog(Action onDone)
    {
      m_OnDone = onDone;
      ShowNextBubble();
    }

    public void ShowNextBubble()
    {
      if (m_CurrentBubbleIndex < m_DialogBubbles.Count)
      {
        AudioManager.Instance.PlaySFX(m_BubbleShowSFX);

        if (m_NPC.HasAnimation(m_DialogObject.DialogPairs[m_CurrentBubbleIndex].AnimationName))
        {
          m_NPC.Play(m_DialogObject.DialogPairs[m_CurrentBubbleIndex].AnimationName, CharacterDialogContext.ANIMATION_PROPERTIES);
        }

        // Move bubbles that have already been showing up by the correct amount to make room for the new bubble.
        float moveRatio = m_DialogBubbles[m_CurrentBubbleIndex].Height + CameraManager.Instance.GUICamera.orthographicSize * 2;

        MoveBubblesUp(moveRatio);

        // Show bubble
        m_DialogBubbles[m_CurrentBubbleIndex].transform.parent = m_BubbleAnchor;

        Vector3 pos = m_DialogBubbles[m_CurrentBubbleIndex].transform.localPosition;
        pos.x = 0;
        m_DialogBubbles[m_CurrentBubbleIndex].transform.localPosition = pos;

        // The gameboard FTUX line is shown once: the board reveal runs first and calls
        // ShowNextBubble back to show it.
        if (!m_HasRevealedBoard && m_DialogBubbles[m_CurrentBubbleIndex].LocalizationKey == FTUX_SHOW_GAMEBOARD_LOCALIZATION_KEY && m_OnGameBoardDialogPlay != null)
        {
          // FTUX Stage 1 dialogue logic
          m_DialogBubbles[m_CurrentBubbleIndex].InitializeBounceScale();
          m_OnGameBoardDialogPlay(ShowNextBubble);
          m_HasRevealedBoard = true;
        }
        else
        {
          m_DialogBubbles[m_CurrentBubbleIndex].Show();
        }
      }
    }

    public void Stop()
    {
      if (m_CurrentBubbleIndex < m_DialogBubbles.Count)
      {
        m_DialogBubbles[m_CurrentBubbleIndex].Stop();
      }
    }

    /// <summary> Skips the last active dialog. </summary>
    public void Skip()
    {
      // Jumps to the last bubble so HideBubbles also moves every earlier bubble; the last one
      // itself is not hidden.
      m_CurrentBubbleIndex = m_DialogBubbles.Count - 1;
      FlowManager.Instance.OnBackButtonPressed = m_PreviousBackButtonAction;
      FinalMoveUp();
    }

    public DialogBubble GetCurrentDialogueBubble()
    {
      if (m_CurrentBubbleIndex < m_DialogBubbles.Count)
      {
        return m_DialogBubbles[m_CurrentBubbleIndex];
      }

      return null;
    }

    /// <summary> Fired when the next button is hit on a bubble. </summary>
    private void OnBubbleNextButtonPressed()
    {
      if (m_CurrentBubbleIndex < m_DialogBubbles.Count)
      {
        m_DialogBubbles[m_CurrentBubbleIndex].Stop();
      }

      m_CurrentBubbleIndex++;

      if (m_CurrentBubbleIndex < m_DialogBubbles.Count)
      {
        ShowNextBubble();
      }
      else
      {
        FlowManager.Instance.OnBackButtonPressed = m_PreviousBackButtonAction;
        FinalMoveUp();
      }
    }

    /// <summary>
    /// Back only advances once the current bubble allows its next button; after the last bubble it
    /// still finishes.
    /// </summary>
    private void TryShowNextBubble()
    {
      DialogBubble currentBubble = GetCurrentDialogueBubble();
      if (currentBubble == null || currentBubble.BubbleContent.CanFireNextButton)
      {
        OnBubbleNextButtonPressed();
      }
    }

    /// <summary>
    /// Only bubbles before the current index have been shown, so only those move.
    /// </summary>
    private void MoveBubblesUp(float amount)
    {
      for (int i = 0; i < m_CurrentBubbleIndex; i++)
      {
        m_DialogBubbles[i].Move(amount);
      }
    }

    private void HideBubbles(float amount)
    {
      for (int i = 0; i < m_CurrentBubbleIndex; i++)
      {
        m_DialogBubbles[i].Hide(amount);
      }
    }

    /// <summary> Does the final moveup. </summary>
    private void FinalMoveUp()
    {
      HideBubbles(END_SEQUENCE_MOVE_UP_AMOUNT);

      if (m_OnDone != null)
      {
        m_OnDone();
      }
    }
  }
}
