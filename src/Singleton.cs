/// <summary>
/// A plain class with one instance, made on first use; Initialize runs once, right after it is made.
/// </summary>
public abstract class Singleton<T> where T : Singleton<T>, new()
{
  private static T m_Instance;

  public static T Instance
  {
    get
    {
      if (m_Instance == null)
      {
        m_Instance = new T();
        m_Instance.Initialize();
      }

      return m_Instance;
    }
  }

  public static bool IsInstanceNull { get { return m_Instance == null; } }

  /// <summary>
  /// Makes the instance now rather than on first use.
  /// </summary>
  public static void PrewarmInstance()
  {
    T instance = Instance;
  }

  protected virtual void Initialize()
  {
  }

  /// <summary>
  /// Destroys an object the singleton made (its JSON files), as Unity's Object.Destroy.
  /// </summary>
  protected static void Destroy(UnityEngine.Object obj)
  {
    UnityEngine.Object.Destroy(obj);
  }

  protected static void DestroyImmediate(UnityEngine.Object obj)
  {
    UnityEngine.Object.DestroyImmediate(obj);
  }

  /// <summary>
  /// Drops the instance; the next Instance makes and initializes a new one.
  /// </summary>
  public virtual void Clear()
  {
    m_Instance = null;
  }
}
