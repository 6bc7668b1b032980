using System;
using System.IO;
using System.Linq;
using PocketPonies.Utilities;
using TelraTia.SaveManagerModule.FileStorage.Android;
using TelraTia.Telemetry;
using UnityEngine;
using Xunit;

public class SaveManagerTests : GameTest
{
  string SignedFile { get { return Path.Combine(AndroidFileStorage.InternalFilesPath, "SaveManager", "appSaveFile.ssf"); } }


  /// <summary>The app quits and starts again on the same data folder.</summary>
  static SaveManager RestartSave(Action whileStopped = null) { Restart(whileStopped); return SaveManager.Instance; }

  [Fact] // S2: the start loads the save data and sets IsNewGame from it
  public void StartLoadsSaveDataAndSetsNewGame()
  {
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    Frames(2);
    Assert.True(AppLauncher.IsNewGame);
    Assert.True(SaveManager.m_Loaded);
    SaveManager.Instance.Save("Avatar_CurrentCharacter", "YONA");
    RestartSave();
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    Frames(2);
    Assert.False(AppLauncher.IsNewGame);
  }

  [Fact] // S2: a second manager (a scene's copy) removes itself and leaves the first the manager, which the cloud listener still finds
  public void DuplicateManagerLeavesTheFirst()
  {
    SaveManager save = SaveManager.Instance;
    new GameObject("SceneCopy").AddComponent<SaveManager>();
    Frames(1);
    Assert.False(SaveManager.IsInstanceNull);
    Assert.Same(save, SaveManager.Instance);
  }

  [Fact] // S1: plain keys in PlayerPrefs (typed), secure keys in the signed file, across a restart
  public void PlainAndSecureKeysRoundTrip()
  {
    SaveManager save = SaveManager.Instance;
    save.Save("Plain", 7);
    save.AddEncryptedKey("Secure");
    save.Save("Secure", "gold");
    Assert.Equal(0f, save.Load("Plain", 0f));
    Assert.Equal("", save.Load("Plain", ""));
    save = RestartSave();
    save.AddEncryptedKey("Secure");
    Assert.Equal(7, save.Load("Plain", 0));
    Assert.Equal("gold", save.Load("Secure", ""));
    Assert.Equal(-1, save.Load("Secure", -1));
    Assert.False(PlayerPrefs.HasKey("Secure"));
    Assert.Contains("Secure", File.ReadAllText(SignedFile));
  }

  [Fact] // a tampered signed file is dropped: telemetry, and secure keys fall back to EncryptedPlayerPrefs
  public void TamperedSignedFileFallsBack()
  {
    SaveManager save = SaveManager.Instance;
    save.AddEncryptedKey("Secure");
    save.Save("Secure", 5);
    save = RestartSave(() => File.WriteAllText(SignedFile, File.ReadAllText(SignedFile).Replace(":5", ":9")));
    Assert.Contains(EllaRix.Events, e => e.Name == "SaveManager" && e.Parameters["Type"] == "INVALID_SIGNATURE");
    save.AddEncryptedKey("Secure");
    Assert.Equal(0, save.Load("Secure", 0));
    save.Save("Secure", 3);
    Assert.Equal(3, save.Load("Secure", 0));
    Assert.False(PlayerPrefs.HasKey("Secure"));
  }

  [Fact] // S3: pause flushes the signed file; the thread-safe queue is drained one entry a frame
  public void PauseFlushesAndQueueDrains()
  {
    SaveManager save = SaveManager.Instance;
    save.AddEncryptedKey("Secure");
    save.Save("Secure", 1.5f);
    EngineLoop.SendToAll("OnApplicationPause", true);
    Assert.Contains("1.5", File.ReadAllText(SignedFile));
    save.SaveThreadSafe("A", 1);
    save.SaveThreadSafe("B", true);
    Assert.False(PlayerPrefs.HasKey("A"));
    Frames(1);
    Assert.Equal(1, save.Load("A", 0));
    Assert.False(save.Load("B", false));
    Frames(1);
    Assert.True(save.Load("B", false));
  }

  [Fact] // S4: FTUX, map and door flags persist; the timer flag has its own key; resets persist and Reset() reloads the cloud's values
  public void FlagsPersistAndReset()
  {
    SaveManager save = SaveManager.Instance;
    save.HasSeenDiscordTimerFTUX = true;
    save.UnlockedMapLocation = 3;
    save.SaveDoorReveal("HALLWAY_1_TO_CLASSROOM_1", true);
    save.CompleteNewGamepieceFTUX("BAT");
    save.CompletedNewStatVOFTUX("HP");
    save = RestartSave();
    Assert.True(save.HasSeenDiscordTimerFTUX);
    Assert.False(save.HasSeenDiscordEnemyTally);
    Assert.Equal(3, save.UnlockedMapLocation);
    Assert.True(save.HasCompletedDoorReveal("HALLWAY_1_TO_CLASSROOM_1"));
    Assert.False(save.ShowMissionsForLocation(eLocationId.HALLWAY_1));
    save.Reset();
    save.CompleteNewGamepieceFTUX("BAT");
    Assert.Equal("BAT", PlayerPrefs.GetString("FTUXEnemies"));
    Assert.True(save.HasPlayedStatVO("HP"));
    save.ResetFTUX();
    save.ResetChallengeFTUX();
    save.ResetDoorRevealStates();
    save = RestartSave();
    Assert.False(save.HasSeenDiscordTimerFTUX);
    Assert.Equal(0, save.UnlockedMapLocation);
    Assert.False(save.HasCompletedDoorReveal("HALLWAY_1_TO_CLASSROOM_1"));
    Assert.False(save.HasSeenEnemyFTUX("BAT") || save.HasPlayedStatVO("HP"));
  }

  [Fact] // S5: pony upsell bookkeeping and the one-time offer cooldown
  public void UpsellBookkeeping()
  {
    SaveManager save = SaveManager.Instance;
    DateTime end = new DateTime(2030, 1, 2, 3, 4, 5);
    save.SavePonyUpsell("RARITY", "NONE", 4, end, 0, UpsellUtilities.eLocation.SuccessPayoff_BitsAndXp);
    ePocketPonyId current = ePocketPonyId.NONE, last = ePocketPonyId.RARITY;
    int grind = 0, banner = 0; DateTime endTime = default(DateTime); UpsellUtilities.eLocation where = UpsellUtilities.eLocation.None;
    RestartSave().LoadPonyUpsell(ref current, ref last, ref grind, ref endTime, ref banner, ref where);
    Assert.Same(ePocketPonyId.RARITY, current);
    Assert.Same(ePocketPonyId.NONE, last);
    Assert.Equal((4, end, UpsellUtilities.eLocation.SuccessPayoff_BitsAndXp), (grind, endTime, where));
    Assert.True(SaveManager.Instance.HasSeenOneTimeOfferPopupRecently); // no cooldown configured: always recent
    SaveManager.Instance.CanPonyUpsell = false;
    SaveManager.Instance.ResetUpsell();
    Assert.True(SaveManager.Instance.CanPonyUpsell);
  }

  [Fact] // S6: cloud keys are saved to the local cloud copy on push; the cloud wins on load
  public void CloudSyncAndCloudWins()
  {
    SaveManager save = SaveManager.Instance;
    save.UnlockedMapLocation = 2;
    EngineLoop.SendToAll("OnApplicationQuit");
    var cloud = new TelraTia.CloudStorage.CloudStorage();
    cloud.Init();
    Assert.Equal(2, cloud.Load("MapLocationReveal", 0));
    cloud.Save("MapLocationReveal", 5);
    cloud.Sync();
    PlayerPrefs.SetInt("MapLocationReveal", 1);
    save = RestartSave();
    Assert.Equal(5, save.UnlockedMapLocation);
    Assert.Equal(5, PlayerPrefs.GetInt("MapLocationReveal"));
  }

  [Fact] // F18: the obsolete wrapper hands events on to EllaRix
  public void EllaRixWrapperForwards()
  {
#pragma warning disable CS0618
    EllaRixWrapper.LogEvent("WrapperEvent");
#pragma warning restore CS0618
    Assert.Equal("WrapperEvent", EllaRix.Events.Last().Name);
  }
}
