// Stand-in for UnityEngine.Resources (Unity engine): text data from Resources/<path>.{xml,json,txt,bytes}
// beside the game assembly; a ScriptableObject from <path>.json; art as a blank placeholder; prefabs from <path>.json
// (Prefabs), or a component of a prefab's root (an untyped load of a prefab's file gives the prefab, as Unity gives the
// asset at the path); an async load is done at the next frame.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
  public static class Resources
  {
    static readonly string[] TEXT_EXTENSIONS = { ".xml", ".json", ".txt", ".bytes", ".csv" };

    /// <summary>Where the Resources folder is: beside the game assembly.</summary>
    public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

    internal static string FindFile(string path, params string[] extensions)
    {
      foreach (string ext in extensions)
      {
        string file = Path.Combine(Root, path + ext);
        if (File.Exists(file)) return file;
      }
      return null;
    }

    public static Object Load(string path) { return Load(path, typeof(Object)); }
    public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
    public static Object Load(string path, Type type)
    {
      if (string.IsNullOrEmpty(path)) return null;
      if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
      {
        string json = FindFile(path, ".json");
        if (json == null) return null;
        ScriptableObject so = ScriptableObject.CreateInstance(type);
        JsonUtility.FromJsonOverwrite(File.ReadAllText(json), so);
        so.name = Path.GetFileName(path);
        return so;
      }
      if (type == typeof(GameObject)) return Prefabs.Load(path);
      if (typeof(Component).IsAssignableFrom(type)) return Prefabs.Load(path)?.GetComponent(type);
      if (type == typeof(Object) || type == typeof(TextAsset))
      {
        string file = FindFile(path, TEXT_EXTENSIONS);
        // Untyped, the asset at the path: a prefab's file gives the prefab.
        if (type == typeof(Object) && Prefabs.IsPrefab(file)) return Prefabs.Load(path);
        if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        if (type == typeof(TextAsset)) return null;
      }
      Object art = Placeholder(type);
      if (art != null) art.name = Path.GetFileName(path);
      return art;
    }

    /// <summary>Blank art: textures, sprites, clips, materials, shaders and fonts have no pictures or sound here.</summary>
    static Object Placeholder(Type type)
    {
      if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4);
      if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
      if (type == typeof(AudioClip)) return AudioClip.Create("placeholder", 44100, 1, 44100, false);
      if (type == typeof(Material)) return new Material(Shader.Find("Standard"));
      if (type == typeof(Shader)) return Shader.Find("Standard");
      if (type == typeof(Font)) return new Font();
      return null;
    }

    public static T[] LoadAll<T>(string path) where T : Object
    {
      string dir = Path.Combine(Root, path);
      if (!Directory.Exists(dir)) return new T[0];
      return Directory.GetFiles(dir).Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(o => o != null).ToArray();
    }

    public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
    public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
    /// <summary>Done at the next frame, as Unity's (never within the frame it is asked in).</summary>
    public static ResourceRequest LoadAsync(string path, Type type)
    {
      ResourceRequest request = new ResourceRequest();
      EngineLoop.AtNextFrame(() => { request.asset = Load(path, type); request.Complete(); });
      return request;
    }

    public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
    public static void UnloadAsset(Object assetToUnload) { }
  }

  public class ResourceRequest : AsyncOperation
  {
    public Object asset { get; internal set; }
  }

  public class TextAsset : Object
  {
    readonly byte[] m_Bytes;
    public TextAsset() : this("") { }
    public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text); }
    internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
    public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
    public byte[] bytes { get { return m_Bytes; } }
  }

  public class ScriptableObject : Object
  {
    public static ScriptableObject CreateInstance(Type type)
    {
      ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
      EngineLoop.Serializer.FillEmptyCollections(so);
      EngineLoop.Messages.CallAny(so, "Awake");
      EngineLoop.Messages.CallAny(so, "OnEnable");
      return so;
    }
    public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
  }
}
