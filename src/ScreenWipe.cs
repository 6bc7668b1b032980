using System;
using UnityEngine;

/// <summary>
/// A full-screen wipe: Hide covers the screen and Show uncovers it, over a time, then calls back.
/// The wipe's progress (0 uncovered, 1 covered) is the material's "_Progress".
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class ScreenWipe : MonoBehaviour
{
  private const string PROGRESS_PROPERTY = "_Progress";

  public enum eWipeTransitionState
  {
    Show,
    Hide
  }

  private MeshRenderer m_Renderer;
  private Timer m_Timer = new Timer(0f);
  private eWipeTransitionState m_State;

  public void Initialize()
  {
    m_Renderer = GetComponent<MeshRenderer>();
    m_Renderer.enabled = false;
  }

  public void WipeTransition(eWipeTransitionState state, float time, Action onDone)
  {
    m_State = state;
    m_Renderer.enabled = true;
    m_Timer.m_OnUpdate = UpdateWipe;
    m_Timer.m_OnDone = () =>
    {
      m_Renderer.enabled = m_State == eWipeTransitionState.Hide;
      if (onDone != null)
      {
        onDone();
      }
    };
    m_Timer.Start(time);
  }

  private void UpdateWipe()
  {
    float progress = m_State == eWipeTransitionState.Hide ? m_Timer.Ratio : 1f - m_Timer.Ratio;
    m_Renderer.material.SetFloat(PROGRESS_PROPERTY, progress);
  }

  private void Update()
  {
    m_Timer.Update();
  }
}
