using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world with its own data folder and no game singletons, and runs
/// frames as the Player does. The game's state is static (singletons), so the tests run one at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
  protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

  protected GameTest()
  {
    EngineLoop.Reset();
    Directory.CreateDirectory(DataDir);
    Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
    Application.ResetDataPath();
    PlayerPrefs.Reload();
    ForgetSingletons();
    typeof(PocketPonies.Utilities.TimeUtilities).GetField("m_CurrentTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); // the device's clock
  }

  protected static void Frames(int count) { EngineLoop.RunFrames(count); }

  /// <summary>The hint manager's hint of the type, made from its prefab (Prefabs/Common/Hints) as the manager loads it.</summary>
  protected static T LoadedHint<T>() where T : TelraTia.GUIControl.Hint
  {
    HintManager.Instance.LoadPrefabs();
    return HintManager.Instance.GetComponentInChildren<T>(true);
  }

  /// <summary>The app quits (flushing as the Player does) and its process ends: a new start finds only the saved data.</summary>
  protected static void Restart(Action whileStopped = null)
  {
    EngineLoop.SendToAll("OnApplicationQuit");
    whileStopped?.Invoke();
    PlayerPrefs.Save();
    EngineLoop.Reset();
    PlayerPrefs.Reload();
    ForgetSingletons();
  }

  /// <summary>Drops the plain singletons (Singleton&lt;T&gt;), the game event listeners, SaveManager's loaded flag and the ponies' lock
  /// state, as a new process would have them.</summary>
  static void ForgetSingletons()
  {
    SaveManager.m_Loaded = false;
    ((System.Collections.IDictionary)typeof(GameEvents).GetField("s_Listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    foreach (Type type in typeof(AppLauncher).Assembly.GetTypes().Where(t => !t.IsAbstract && t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Singleton<>)))
      type.BaseType.GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    foreach (string lockState in new[] { "m_PonyUnlockedState", "m_UnlockedFTUXPonies" })
    {
      object table = typeof(PocketPonies.Utilities.StoreUtilities).GetField(lockState, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
      table.GetType().GetMethod("Clear").Invoke(table, null);
    }
  }

  public virtual void Dispose()
  {
    EngineLoop.Reset();
  }
}
