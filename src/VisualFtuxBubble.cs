/*
 * Shows a first-time-user text bubble with a skip button. Initialize must run first to hook the
 * button. SetText stages the text and hides the button. StartText then shows the text and shows
 * the button unless it is disabled. A press runs the Initialize callback and hides the button
 * again.
 */
using System;
using UnityEngine;

public class VisualFtuxBubble : MonoBehaviour {
	private Action m_OnButtonFired;

	[SerializeField]
	private float m_TimeForText;
	[SerializeField]
	private BoundedText m_BoundedText;
	[SerializeField]
	private UIButton m_SkipButton;

	private string m_TargetText;

	public void Initialize(Action onButtonFired) {
		m_OnButtonFired = onButtonFired;
		m_SkipButton.ButtonFiredResponse += OnButtonFired;
	}

	public void SetText(string text) {
		// Clears the text shown now. The new text waits in m_TargetText until StartText displays
		// it.
		m_BoundedText.UpdateText(string.Empty);
		m_TargetText = text;
		m_SkipButton.gameObject.SetActive(false);
		m_SkipButton.SetSwallowsTouches(true);
	}

	public void StartText(bool buttonDisabled) {
		m_BoundedText.UpdateText(m_TargetText);
		m_SkipButton.gameObject.SetActive(!buttonDisabled);
	}

	public void DisableSwallowTouches() {
		m_SkipButton.SetSwallowsTouches(false);
	}

	private void OnButtonFired() {
		if (m_OnButtonFired != null) {
			m_OnButtonFired();
		}
		m_SkipButton.gameObject.SetActive(false);
	}
}
