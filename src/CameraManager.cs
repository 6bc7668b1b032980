using UnityEngine;

/// <summary>
/// The game's two cameras: the main camera of the world and the camera of the interface (GUI).
/// </summary>
public class CameraManager : SingletonComponent<CameraManager>
{
  private const string MAIN_CAMERA_NAME = "MainCamera";
  private const string GUI_CAMERA_NAME = "GUICamera";

  /// <summary>Half the height in view of both cameras, in units: the art is made in pixels for a 1920-high screen.</summary>
  private const float CAMERA_SIZE = 960f;

  /// <summary>Where both cameras rest: in front of what they show, which stands at z 0.</summary>
  public static readonly Vector3 CAMERA_REST_POSITION = new Vector3(0f, 0f, -100f);

  public Camera MainCamera { get; private set; }
  public Camera GUICamera { get; private set; }

  protected override void Initialize()
  {
    base.Initialize();
    DontDestroyOnLoad(gameObject);
    MainCamera = CreateCamera(MAIN_CAMERA_NAME);
    GUICamera = CreateCamera(GUI_CAMERA_NAME);
  }

  private Camera CreateCamera(string cameraName)
  {
    GameObject cameraObject = new GameObject(cameraName);
    cameraObject.transform.SetParent(transform, false);
    cameraObject.transform.localPosition = CAMERA_REST_POSITION;
    Camera createdCamera = cameraObject.AddComponent<Camera>();
    createdCamera.orthographic = true;
    createdCamera.orthographicSize = CAMERA_SIZE;
    return createdCamera;
  }
}
