using System;
using System.Collections;
using PocketPonies.Overworld.Utilities;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// One line of a dialog: it waits off screen until shown, then pops up at the bubble anchor (its line's
  /// voice-over told through OnDialogBubbleShown); it is moved up as later lines come, and finally moved up
  /// out of sight.
  /// </summary>
  public class DialogBubble : MonoBehaviour
  {
    [SerializeField]
    private DialogBubbleContent m_BubbleContent;
    [SerializeField]
    private float m_AnimationTime = 0.25f;

    private string m_VOKey;
    private float m_AnchorY;
    private Action m_OnTextShown;

    public DialogBubbleContent BubbleContent { get { return m_BubbleContent; } }

    public string LocalizationKey { get; private set; }

    public float Height { get { return gameObject.GetRendererBounds().size.y; } }

    public void Initialize(int index, Color textColor, string localizedKey, string voKey, float anchorY, Action onNextButtonPressed, Action onTextShown)
    {
      LocalizationKey = localizedKey;
      m_VOKey = voKey;
      m_AnchorY = anchorY;
      m_OnTextShown = onTextShown;
      m_BubbleContent.Initialize(textColor, localizedKey, onNextButtonPressed);
    }

    /// <summary>
    /// The bubble will pop in from nothing when shown (the line shown after the board reveal).
    /// </summary>
    public void InitializeBounceScale()
    {
      transform.localScale = Vector3.zero;
    }

    public void Show()
    {
      Vector3 position = transform.position;
      position.y = m_AnchorY;
      transform.position = position;
      StartCoroutine(ScaleTo(Vector3.one));

      m_BubbleContent.ShowText(m_OnTextShown);
      GameEvents.Fire(GameEvent.OnDialogBubbleShown, this, m_VOKey);
    }

    public void Stop()
    {
      m_BubbleContent.Stop();
    }

    public void Move(float amount)
    {
      StartCoroutine(MoveBy(amount));
    }

    /// <summary>
    /// Moves the bubble up out of sight, then hides it.
    /// </summary>
    public void Hide(float amount)
    {
      StartCoroutine(MoveBy(amount, delegate { gameObject.SetActive(false); }));
    }

    private IEnumerator ScaleTo(Vector3 scale)
    {
      Vector3 from = transform.localScale;
      for (float time = 0f; time < m_AnimationTime; time += Time.deltaTime)
      {
        transform.localScale = Vector3.Lerp(from, scale, time / m_AnimationTime);
        yield return null;
      }
      transform.localScale = scale;
    }

    private IEnumerator MoveBy(float amount, Action onDone = null)
    {
      Vector3 from = transform.localPosition;
      Vector3 to = from + Vector3.up * amount;
      for (float time = 0f; time < m_AnimationTime; time += Time.deltaTime)
      {
        transform.localPosition = Vector3.Lerp(from, to, time / m_AnimationTime);
        yield return null;
      }
      transform.localPosition = to;
      if (onDone != null)
      {
        onDone();
      }
    }
  }
}
