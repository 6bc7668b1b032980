using PocketPonies.Overworld;
using PocketPonies.Utilities;
using TelraTia.AssetDownloader.Manifest;
using UnityEngine;

/// <summary>
/// The game's start: the object of the first scene. It brings up what the game needs and launches
/// the flow on its first view (the main menu for a new game, else the map).
/// </summary>
public class AppLauncher : MonoBehaviour
{
  private const string FLOW_PATH = "XML/Flow";
  private const string NEW_GAME_VIEW = "MAIN_MENU";
  private const string SAVED_GAME_VIEW = "MAP";
  private const string LOADING_SCREEN_PREFAB_PATH = "Prefabs/Flow/LoadingScreen";
  private const string OVERLAY_PREFAB_PATH = "Prefabs/Flow/Overlay";
  private const string TOP_HUD_PREFAB_PATH = "Prefabs/HUD/TopHUD";

  /// <summary>
  /// Whether there is no saved game: the avatar has no character (none saved, cloud included). The initial-launch flag
  /// is not the test: on a new install it stays set while the map's detected-progression popup offers restored progress.
  /// </summary>
  public static bool IsNewGame { get { return Singleton<AvatarProgression>.Instance.PlayerId == eOverworldPlayerId.NONE; } }

  private void Start()
  {
    // The diorama order settles the ponies on show before anything groups them; then the store's
    // purchases unlock ponies, and the lock state loads (a purchased pack counts as unlocked).
    eSaddlebagDiorama.Initialize();
    StoreUtilities.InitializeStoreCallbacks();
    StoreUtilities.InitializePonyLockState();
    // Syncs the downloaded assets with the server's manifest (the disk copies when it does not answer).
    ManifestManager.InitializeManifest();
    FlowManager.Instance.LoadingScreenPrefab = Resources.Load<GameObject>(LOADING_SCREEN_PREFAB_PATH).GetComponent<LoadingScreen>();
    FlowManager.Instance.OverlayPrefab = Resources.Load<GameObject>(OVERLAY_PREFAB_PATH);
    // The top bar and its currency counters live through every scene.
    Instantiate(Resources.Load<GameObject>(TOP_HUD_PREFAB_PATH));
    FlowManager.Instance.Launch(FLOW_PATH, IsNewGame ? NEW_GAME_VIEW : SAVED_GAME_VIEW);
  }
}
