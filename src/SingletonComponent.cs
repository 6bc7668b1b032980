using UnityEngine;

/// <summary>
/// A component with one instance: the one in the scene, else a new GameObject named after the type
/// that carries it. Initialize runs once, when the instance is first asked for.
/// </summary>
public abstract class SingletonComponent<T> : MonoBehaviour where T : MonoBehaviour
{
  private static T m_Instance;
  private bool m_IsInitialized;

  public static T Instance
  {
    get
    {
      if (m_Instance == null)
      {
        m_Instance = FindObjectOfType<T>();

        if (m_Instance == null)
        {
          m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
        }

        SingletonComponent<T> singleton = m_Instance as SingletonComponent<T>;
        if (singleton != null && !singleton.m_IsInitialized)
        {
          singleton.m_IsInitialized = true;
          singleton.Initialize();
        }
      }

      return m_Instance;
    }
  }

  public static bool IsInstanceNull { get { return m_Instance == null; } }

  /// <summary>
  /// Makes (or finds) the instance now rather than on first use.
  /// </summary>
  public static void PrewarmInstance()
  {
    T instance = Instance;
  }

  protected virtual void Initialize()
  {
  }

  protected virtual void OnDestroy()
  {
    if (m_Instance == this)
    {
      m_Instance = null;
    }
  }
}
