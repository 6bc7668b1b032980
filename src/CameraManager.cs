using UnityEngine;

/// <summary>
/// The game's two cameras: the main camera of the world and the camera of the interface (GUI).
/// </summary>
public class CameraManager : SingletonComponent<CameraManager>
{
  private const string MAIN_CAMERA_NAME = "MainCamera";
  private const string GUI_CAMERA_NAME = "GUICamera";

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
    Camera createdCamera = cameraObject.AddComponent<Camera>();
    createdCamera.orthographic = true;
    return createdCamera;
  }
}
