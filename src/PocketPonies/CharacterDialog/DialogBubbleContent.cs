using System;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// What a dialog bubble shows: its line, and the next button, which fires only once the line has been up
  /// m_NextButtonDelay seconds (so a line cannot be skipped unread).
  /// </summary>
  public class DialogBubbleContent : MonoBehaviour
  {
    [SerializeField]
    private LocalizedText m_Text;
    [SerializeField]
    private UIButton m_NextButton;
    [SerializeField]
    private float m_NextButtonDelay = 0.5f;

    private Action m_OnNext;
    private Action m_OnTextShown;
    private float m_ShownTime = -1f;

    public Vector3 NextButtonPosition { get { return m_NextButton.transform.position; } }

    public bool CanFireNextButton { get; private set; }

    public void Initialize(Color textColor, string localizedKey, Action onNext)
    {
      m_OnNext = onNext;
      m_Text.SetTextColor(textColor, false);
      m_Text.SetKey(localizedKey);
      m_NextButton.ButtonFiredResponse += OnNextButtonFired;
    }

    /// <summary>
    /// The line is up: its next button may fire once the delay has passed, and onTextShown is told then.
    /// </summary>
    public void ShowText(Action onTextShown)
    {
      m_OnTextShown = onTextShown;
      m_ShownTime = 0f;
    }

    /// <summary>
    /// The bubble is done: its next button no longer fires.
    /// </summary>
    public void Stop()
    {
      m_ShownTime = -1f;
      CanFireNextButton = false;
    }

    private void Update()
    {
      if (m_ShownTime < 0f || CanFireNextButton)
      {
        return;
      }

      m_ShownTime += Time.deltaTime;
      if (m_ShownTime >= m_NextButtonDelay)
      {
        CanFireNextButton = true;
        if (m_OnTextShown != null)
        {
          m_OnTextShown();
        }
      }
    }

    private void OnNextButtonFired()
    {
      if (CanFireNextButton)
      {
        m_OnNext();
      }
    }

    private void OnDestroy()
    {
      m_NextButton.ButtonFiredResponse -= OnNextButtonFired;
    }
  }
}
