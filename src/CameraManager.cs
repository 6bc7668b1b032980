using UnityEngine;

/// <summary>
/// The game's two cameras: the main camera of the world and the camera of the interface (GUI).
/// </summary>
public class CameraManager : SingletonComponent<CameraManager>
{
  private const string MAIN_CAMERA_NAME = "MainCamera";
  private const string GUI_CAMERA_NAME = "GUICamera";

  /// <summary>Half the height in view, in units: the art is made in pixels for a 1920-high screen.</summary>
  private const float MAIN_CAMERA_SIZE = 960f;

  /// <summary>Where the main camera rests: in front of the scenes, which stand at z 0.</summary>
  public static readonly Vector3 MAIN_CAMERA_REST_POSITION = new Vector3(0f, 0f, -100f);

  public Camera MainCamera { get; private set; }
  public Camera GUICamera { get; private set; }

  protected override void Initialize()
  {
    base.Initialize();
    DontDestroyOnLoad(gameObject);
    MainCamera = CreateCamera(MAIN_CAMERA_NAME);
    MainCamera.orthographicSize = MAIN_CAMERA_SIZE;
    MainCamera.transform.localPosition = MAIN_CAMERA_REST_POSITION;
    GUICamera = CreateCamera(GUI_CAMERA_NAME);
  }

  private Camera CreateCamera(string cameraName)
  {
    GameObject cameraObject = new GameObject(cameraName);
    cameraObject.transform.SetParent(transform, false);
    Camera createdCamera = cameraObject.AddComponent<Camera>();
    createdCamera.orthographic = true;
    return createdCamera;
  }
}
