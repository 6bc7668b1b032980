using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world with its own data folder, and runs frames as the Player does.
/// The game's state is static (singletons), so the tests run one at a time.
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
  }

  protected static void Frames(int count) { EngineLoop.RunFrames(count); }

  public virtual void Dispose()
  {
    EngineLoop.Reset();
  }
}
