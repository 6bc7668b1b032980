// Stand-in for UnityEngine.SceneManagement (Unity engine). Scenes are not written: a loaded scene is one root
// GameObject named like the scene, carrying the component whose class has that name (found by reflection in
// the loaded assemblies), else an empty object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
  public enum LoadSceneMode { Single = 0, Additive = 1 }

  public struct Scene
  {
    internal int m_Handle;
    internal Scene(int handle) { m_Handle = handle; }
    public string name { get { return SceneManager.NameOf(m_Handle); } }
    /// <summary>
    /// In this stub the path is just the short scene name, while Unity gives the scene asset's path
    /// in the project, ending in .unity.
    /// </summary>
    public string path { get { return name; } }
    /// <summary>
    /// This stub always gives -1, while Unity gives -1 only to scenes that are not in the build
    /// settings.
    /// </summary>
    public int buildIndex { get { return -1; } }
    public bool isLoaded { get { return SceneManager.NameOf(m_Handle) != null; } }
    public int handle { get { return m_Handle; } }
    public bool IsValid() { return isLoaded; }
    public int rootCount { get { return GetRootGameObjects().Length; } }
    public GameObject[] GetRootGameObjects()
    {
      int h = m_Handle;
      return GameObject.AllObjects.Where(g => g != null && g.transform.parent == null && g.m_Scene.m_Handle == h).ToArray();
    }
    public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
    public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
    public override bool Equals(object o) { return o is Scene s && s == this; }
    public override int GetHashCode() { return m_Handle; }
  }

  public static class SceneManager
  {
    // In load order (handles only grow), as Unity lists them: of two scenes of one name, GetSceneByName gives the first loaded.
    static readonly SortedDictionary<int, string> s_Scenes = new SortedDictionary<int, string> { { 1, "Main" } };
    static int s_Active = 1;
    static int s_NextHandle = 2;

    public static event Action<Scene, LoadSceneMode> sceneLoaded;
    public static event Action<Scene> sceneUnloaded;
    public static int sceneCount { get { return s_Scenes.Count; } }

    internal static string NameOf(int handle) { return s_Scenes.TryGetValue(handle, out string n) ? n : null; }
    internal static void ResetScenes() { s_Scenes.Clear(); s_Scenes[1] = "Main"; s_Active = 1; }

    public static Scene GetActiveScene() { return new Scene(s_Active); }
    public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; s_Active = scene.m_Handle; return true; }
    public static Scene GetSceneAt(int index) { return new Scene(s_Scenes.Keys.ElementAt(index)); }
    public static Scene GetSceneByName(string name)
    {
      string n = ShortName(name);
      return new Scene(s_Scenes.FirstOrDefault(kv => kv.Value == n).Key);
    }

    static string ShortName(string name) { return name.Substring(name.LastIndexOf('/') + 1); }

    public static Scene CreateScene(string sceneName)
    {
      int handle = s_NextHandle++;
      s_Scenes[handle] = sceneName;
      return new Scene(handle);
    }

    public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
    /// <summary>
    /// This stub loads the scene before the call returns, so the old scene's objects are already
    /// gone and the new root exists. Unity's LoadScene finishes the load on the next frame instead.
    /// </summary>
    public static void LoadScene(string sceneName, LoadSceneMode mode) { Load(sceneName, mode); }

    public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
      AsyncOperation op = new AsyncOperation();
      EngineLoop.AtNextFrame(() => { Load(sceneName, mode); op.Complete(); });
      return op;
    }

    public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
    public static AsyncOperation UnloadSceneAsync(Scene scene)
    {
      AsyncOperation op = new AsyncOperation();
      if (!scene.isLoaded) return null;
      foreach (GameObject go in scene.GetRootGameObjects()) Object.Destroy(go);
      s_Scenes.Remove(scene.m_Handle);
      if (s_Active == scene.m_Handle) s_Active = s_Scenes.Keys.FirstOrDefault();
      EngineLoop.AtNextFrame(() => { sceneUnloaded?.Invoke(scene); op.Complete(); });
      return op;
    }

    static void Load(string sceneName, LoadSceneMode mode)
    {
      string name = ShortName(sceneName);
      if (mode == LoadSceneMode.Single)
      {
        foreach (GameObject go in GameObject.AllObjects.ToArray())
          if (go != null && go.transform.parent == null && !go.m_DontDestroyOnLoad) go.DestroyNow();
        foreach (int h in s_Scenes.Keys.ToArray()) { Scene old = new Scene(h); s_Scenes.Remove(h); sceneUnloaded?.Invoke(old); }
      }
      Scene scene = CreateScene(name);
      if (mode == LoadSceneMode.Single) s_Active = scene.m_Handle;
      int previous = s_Active;
      s_Active = scene.m_Handle;
      GameObject root = new GameObject(name);
      Type type = FindComponentType(name);
      if (type != null) root.AddComponent(type);
      if (mode == LoadSceneMode.Additive) s_Active = previous;
      sceneLoaded?.Invoke(scene, mode);
    }

    static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
    static Type FindComponentType(string name)
    {
      if (s_Types.TryGetValue(name, out Type found)) return found;
      foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        Type[] types;
        try { types = assembly.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
        found = types.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
        if (found != null) break;
      }
      return s_Types[name] = found;
    }
  }
}
