using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Values arrive as a raw int from the native GetDeviceCameraAvailability call and are cast
/// straight to this enum, so the numbers must stay in step with the Java side.
/// </summary>
public enum eCameraAvailability
{
    CAMERA_AVAILABLE_BOTH_FRONT_AND_REAR = 0,
    CAMERA_AVAILABLE_ONLY_FRONT = 1,
    CAMERA_AVAILABLE_ONLY_REAR = 2,
    CAMERA_UNAVAILABLE = 3,
}

/// <summary>
/// Static wrappers over the Java class com.NativeUtilities.Utils.Utils; every call goes through JNI
/// and so needs an Android player to run.
/// </summary>
public sealed class Utils
{
    public Utils()
    {
    }

    private const string DEBUG_TAG = "NativeUtilities";
    private static AndroidJavaClass m_UtilsJavaClass = null;

    /// <summary>
    /// Created lazily on first use and then cached for the life of the app, so later calls skip the
    /// class lookup.
    /// </summary>
    private static AndroidJavaClass UtilsJavaClass
    {
        get
        {
            if (m_UtilsJavaClass == null)
            {
                m_UtilsJavaClass = new AndroidJavaClass("com.NativeUtilities.Utils.Utils");
            }

            return m_UtilsJavaClass;
        }
    }

    /// <summary>
    /// Button titles are joined with this token into one string; a title that contains the token
    /// itself would be split into two buttons on the native side.
    /// </summary>
    private const string NATIVE_POPUP_BUTTON_NAME_SEPARATOR = "__-__";
    private const float IPHONEX_ASPECT_RATIO = 2.1f;
    private const float IPHONEX_LANDCAPE_INSET_LEFT = 44f;
    private const float IPHONEX_LANDCAPE_INSET_RIGHT = 44f;
    private const float IPHONEX_LANDCAPE_INSET_BOTTOM = 21f;
    private const float IPHONEX_LANDCAPE_INSET_TOP = 0f;

    /// <summary>
    /// Yields "&lt;version&gt; &lt;versionCode&gt;"; the "dev" default is always overwritten by the
    /// native result.
    /// </summary>
    public static string GetVersionLabelString()
    {
        string label = "dev";
        label = GetNativeApplicationVersion() + " " + GetVersionCode();
        return label;
    }

    //Returns the application's local name
    public static string GetNativeApplicationName()
    {
        string appName = string.Empty;
        // The initial value is always overwritten; whatever the native call returns, null
        // included, is what the caller gets.
        appName = UtilsJavaClass.CallStatic<string>("GetApplicationName");
        return appName;
    }

    //Returns the application's version string
    public static string GetNativeApplicationVersion()
    {
        string version = "dev";
        version = UtilsJavaClass.CallStatic<string>("GetApplicationVersion");
        return version;
    }

    //Returns the application's version code
    public static string GetVersionCode()
    {
        string version = "dev";
        version = UtilsJavaClass.CallStatic<string>("GetApplicationVersionCode");
        return version;
    }

    public static string GetNativeApplicationShortVersion()
    {
        string version = "dev";
        version = UtilsJavaClass.CallStatic<string>("GetApplicationVersion");
        return version;
    }

    //Returns the name of the device
    public static string GetDeviceName()
    {
        string name = string.Empty;
        name = UtilsJavaClass.CallStatic<string>("GetDeviceName");
        return name;
    }

    /// <summary>
    /// Indicates if the device has cameras and tells which cameras are available on the device.
    /// </summary>
    public static eCameraAvailability GetDeviceCameraAvailability()
    {
        // Any value outside 0..3 from native code still casts without error, giving an unnamed
        // enum value.
        return (eCameraAvailability)UtilsJavaClass.CallStatic<int>("GetDeviceCameraAvailability");
    }

    /// <summary>
    /// Indicates if the device primary (rear) camera is available.
    /// </summary>
    public static bool IsPrimaryCameraAvailable()
    {
        return UtilsJavaClass.CallStatic<bool>("CheckIfPrimaryCameraAvailable");
    }
    // Android-only - Gets the Android API level of the device
    public static int GetAndroidAPILevel()
    {
        // The -1 default is always replaced by the native result, so it never reaches callers.
        int apiLevel = -1;
        apiLevel = UtilsJavaClass.CallStatic<int>("GetDeviceAPILevel");
        return apiLevel;
    }

    // Android-only - Gets the Android API codename of the device
    public static string GetNativeSystemVersion()
    {
        string systemVersion = "dev";
        systemVersion = UtilsJavaClass.CallStatic<string>("GetDeviceAPICodename");
        return systemVersion;
    }

    /// <summary>
    /// Shows/hides a native spinner in the global scope directly above the popup layer overlay
    /// </summary>
    /// <param name="show"></param>
    /// <param name="useOverlay">if true, adds a semi-transparent overlay to block any game input, which will receive a tap to dismiss if specified as an argument</param>
    /// <param name="callbackObjectName">if defined, used as the name of the object to ad an Android ClickListener to trigger an EventSystem to dispatchKeyEvent with keyCode 4 (BACK) to dismiss the active popup</param>
    public static void ShowSpinner(bool show, bool useOverlay = false, string callbackObjectName = null)
    {
        // Touch handling stays off for as long as the spinner is showing, and is turned back on
        // only by a later call with show false.
        SingletonComponent<TouchManager>.Instance.IsHandlingTouches = !show;
        UtilsJavaClass.CallStatic("ShowSpinner", new object[] { show, useOverlay, callbackObjectName });
    }

    /// <summary>
    /// Displays a Native Popup alert to the user and send an object with the component INativePopupListener
    /// to process the response out to Unity. The object set to receive the response will receive an
    /// OnNativeButtonClicked(buttonTitle) call.The buttonTitle passed will be one of the strings set in the
    /// sendMessageTo parameter when calling this method.
    /// </summary>
    /// <param name="message">Message text</param>
    /// <param name="title">Title of the popup</param>
    /// <param name="cancelButtonTitle">Dismissal button title</param>
    /// <param name="otherButtonTitles">Array of other button titles</param>
    /// <param name="nativePopupDelegate">Object to receive the response from the popup</param>
    public static void ShowNativePopup(string title, string message, string cancelButtonTitle, string[] otherButtonTitles = null, GameObject nativePopupDelegate = null, bool setCancelable = true)
    {
        // A cancel button is required, and so is a title or a message; if either rule is broken,
        // nothing is shown and only an error is logged.
        bool error = false;
        string buttonTitles = string.Empty;

        // Process and package some data
        if (string.IsNullOrEmpty(cancelButtonTitle))
        {
            Debug.LogError("Utils: A Native Popup must have a cancel button.");
            error = true;
        }
        else if (string.IsNullOrEmpty(title) && string.IsNullOrEmpty(message))
        {
            Debug.LogError("Utils: A Native Popup must have a title or a message.");
            error = true;
        }
        else
        {
            // Make sure the title & message aren't null
            if (title == null)
            {
                title = string.Empty;
            }

            if (message == null)
            {
                message = string.Empty;
            }

            // Package up the remaining buttons (cancel buttton is 1st - alerts expect their data in a certain order)
            if (otherButtonTitles != null)
            {
                // Empty entries are skipped, but the separator is only left out before index 0.
                // With { "", "A", "B" } this gives "__-__A__-__B", which starts with a separator.
                for (int i = 0; i < otherButtonTitles.Length; ++i)
                {
                    if (!string.IsNullOrEmpty(otherButtonTitles[i]))
                    {
                        if (i > 0)
                        {
                            buttonTitles += NATIVE_POPUP_BUTTON_NAME_SEPARATOR;
                        }

                        buttonTitles += otherButtonTitles[i];
                    }
                }
            }
        }

        // Do the Popup
        if (!error)
        {
            string objName = string.Empty;

            // If we have an INativePopupListener, grab the name to send the results to (if no object name is supplied we'll just trash the results)
            if (nativePopupDelegate != null)
            {
                INativePopupListener listener = nativePopupDelegate.GetComponent(typeof(INativePopupListener)) as INativePopupListener;
                if (listener != null)
                {
                    objName = nativePopupDelegate.name;
                }
            }


            // Show the popup
            AndroidJavaClass cls = new AndroidJavaClass("com.NativeUtilities.NativePopup.NativePopup");
            // The argument order has to match the Java ShowPopup signature, including the
            // separator that is passed along so the titles can be split again.
            cls.CallStatic("ShowPopup", new object[] { title, message, cancelButtonTitle, buttonTitles, NATIVE_POPUP_BUTTON_NAME_SEPARATOR, objName, setCancelable });
        }
    }

    public static void ShowCustomPopup(eCustomPopupAlignment alignment = eCustomPopupAlignment.BOTTOM_LEFT, string message = "Message", GameObject nativePopupDelegate = null)
    {
    }

    /// <summary>
    /// Opens a standard URL in an out-of-app context.
    /// </summary>
    /// <param name="url">URL to open</param>
    public static void OpenUrl(string url)
    {
        // Null or empty URLs are ignored without any message.
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
    }

    /// <summary>
    /// Determines if a target application is installed on the device based on the application's URL scheme.
    /// </summary>
    /// <param name="urlScheme">Target application's URL scheme</param>
    public static bool IsAppInstalled(string urlScheme)
    {
        bool result = false;

        // A null or empty scheme returns false without making the native call.
        if (!string.IsNullOrEmpty(urlScheme))
        {
            result = UtilsJavaClass.CallStatic<bool>("IsAppInstalled", urlScheme);
        }

        return result;
    }

    /// <summary>
    /// This method is a no-op in Android.
    /// Android ad IDs are allowed to be retrieved regardless of the user's Limited Ad Tracking setting, therefore all devices
    /// will return proper valid data using proper implementations of Deck.Utils.GetGoogleAdvertisingID()
    /// </summary>
    public static void RegisterSafariRestrictedHandlerObject(string objectName)
    {
    }

    /// <summary>
    /// Returns true if the device's volume is current 0.
    /// </summary>
    public static bool IsDeviceVolumeOff()
    {
        // This is an exact float comparison against the integer volume that native code returns.
        return (GetDeviceVolume() == 0);
    }

    /// <summary>
    /// Returns if the device has a microphone.
    /// </summary>
    public static bool DeviceHasMicrophone()
    {
        bool hasMic = false;
        hasMic = UtilsJavaClass.CallStatic<bool>("DeviceHasMicrophone");
        return hasMic;
    }

    /// <summary>
    /// Returns the current device volume
    /// </summary>
    public static float GetDeviceVolume()
    {
        float volume = 0.0f;
        // Native code returns an int, which is widened to float here, so fractional volumes never
        // appear.
        volume = UtilsJavaClass.CallStatic<int>("GetDeviceVolume");
        return volume;
    }

    /// <summary>
    /// Launches either the store app or appstore.com to the specified app.
    /// </summary>
    public static void OpenStore(string appId, string url)
    {
        // Nothing happens unless both the id and the url are non-empty.
        if (!string.IsNullOrEmpty(appId) && !string.IsNullOrEmpty(url))
        {
            UtilsJavaClass.CallStatic("OpenStore", appId, url);
        }
    }

    /// <summary>
    /// Reads an asset from the APK and writes it to external storage
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="filePath"></param>
    /// <param name="destinationAbsolutePath"></param>
    public static string MoveFileFromApkToDisk(string fileName, string filePath, string destinationAbsolutePath)
    {
        string filePathAndName = string.Empty;
        // The return value is the path that was written; the Java side decides what comes back on
        // failure.
        filePathAndName = UtilsJavaClass.CallStatic<string>("MoveFileFromApkToDisk", fileName, filePath, destinationAbsolutePath);
        return filePathAndName;
    }

    //
    // Lets you copy a file from any location in the obb into the app's persistent data directory
    //
    // @return the path to the file that was successfully written, or string.empty if failure
    //
    public static string MoveFileFromObbToDisk(string fileName, string filePath, string destinationAbsolutePath)
    {
        string filePathAndName = string.Empty;
        filePathAndName = UtilsJavaClass.CallStatic<string>("MoveFileFromObbToDisk", fileName, filePath, destinationAbsolutePath);
        return filePathAndName;
    }

    //Hides Android System UI
    public static void HideSystemUI()
    {
        UtilsJavaClass.CallStatic("HideSystemUI");
    }

    public static void DisableIdleTimer(bool disable = true)
    {
    }

    /// <summary>
    /// Returns the systems available free space in megabytes.
    /// </summary>
    public static int GetDeviceFreeSpace()
    {
        // Convert.ToInt32 rounds to the nearest value, with halves going to even, so 2.5 MB
        // becomes 2 and 3.5 MB becomes 4.
        int megabytes = Convert.ToInt32(GetPreciseDeviceFreeSpace());
        return megabytes;
    }

    /// <summary>
    /// Returns the systems available free space as a float in megabytes.
    /// </summary>
    public static double GetPreciseDeviceFreeSpace()
    {
        double bytes = 0;
        // Dividing bytes by 1048576 (1024*1024) gives megabytes. Going through float loses
        // precision on large values: above 16 MiB, whole bytes can no longer all be represented.
        bytes = ((float)UtilsJavaClass.CallStatic<float>("GetDeviceFreeSpace") / 1048576.0f);
        return bytes;
    }

    public static double ConvertBytesToMegabytes(long bytes)
    {
        // Uses float division, so very large byte counts lose precision. 5242880 bytes becomes
        // 5.0.
        return (float)bytes / 1024f / 1024f;
    }

    public static void GetGoogleAdvertisingID(string gameObjectName, string callbackMethodName)
    {
        UtilsJavaClass.CallStatic("GetAndroidAdvertisingID", gameObjectName, callbackMethodName);
    }

    public static bool CreateLocalFile(string filePath, string fileName, string text)
    {
        bool result = false;
        // A false result only logs an error; callers have to check the return value themselves.
        result = UtilsJavaClass.CallStatic<bool>("CreateLocalFile", filePath, fileName, text);

        if (!result)
        {
            string fullPath = System.IO.Path.Combine(filePath, fileName);
            Debudge.LogErrorFormat(DEBUG_TAG, "Failed to create file (\"{0}\"). Check WRITE_EXTERNAL_STORAGE permission!", fullPath);
        }

        return result;
    }

    /// <summary>
    /// Gets the external storage root folder as reported by the system.
    /// Note that this folder is mounted on the microSD on some Samsung phones.
    /// </summary>
    public static string GetExternalStorageDirectory()
    {
        string dir = string.Empty;
        dir = UtilsJavaClass.CallStatic<string>("GetExternalStorageDirectory");
        return dir;
    }

    public static string RetrieveLocalFile(string filePath, string fileName)
    {
        string text = string.Empty;
        text = UtilsJavaClass.CallStatic<string>("RetrieveLocalFile", filePath, fileName);
        return text;
    }

    public static string GetUserCountry()
    {
        string userCountry = string.Empty;
        userCountry = UtilsJavaClass.CallStatic<string>("getUserCountry");
        return userCountry;
    }

    /// <summary>
    /// Presses Android back button via script
    /// </summary>
    public static void TriggerAndroidBackButton()
    {
        UtilsJavaClass.CallStatic("TriggerAndroidBackButton");
    }

    public static bool IsYouTubeAppOnDevice()
    {
        // The true default is always replaced by the native result.
        bool result = true;
        result = UtilsJavaClass.CallStatic<bool>("IsYouTubeAppOnDevice");
        return result;
    }

    public static void OpenSettings()
    {
        UtilsJavaClass.CallStatic("OpenSettings");
    }

    public static long GetDeviceUptime()
    {
        long deviceUptime = 0;
        deviceUptime = UtilsJavaClass.CallStatic<long>("GetDeviceUptime");
        return deviceUptime;
    }

    /// <summary>
    /// Persistent data path is the path to /internal /[game-name] folder where
    /// /[game-name]/files/ is where Unity3d game directory (DataDeck) should be contained,
    /// /[game-name] is where our file should be per our unique tag/ID for game
    /// /[game-name]/files/languageMap is the path
    /// </summary>
    public static string PersistentDataPath()
    {

        // The path comes from the native side, not from Application.persistentDataPath.
        return UtilsJavaClass.CallStatic<string>("PersistentDataPath");
    }

    /// <summary>
    /// Allows InvokeLogger method to write to the console when native code needs to send messages/log output/debug info to native side console (Xcode).
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="message"></param>
    public static void SendLogsToConsole(string tag, string message)
    {
        //nothing in android for this currently
    }

    /// <summary>
    /// Android is not supported.
    /// </summary>
    public static void RequestReview()
    {
        Debug.Log("RequestReview is only supported on iOS");
    }

    /// <summary>
    /// Set the small red badge number in the corner of the game's icon. Only supported on iOS.
    /// </summary>
    public static void SetApplicationIconBadgeNumber(int badgeNumber)
    {
        Debug.Log("SetApplicationBadgeNumber is only supported on iOS");
    }

    /// <summary>
    /// Request search ad attribution details. Only supported on iOS.
    /// </summary>
    public static void RequestSearchAdAttributionDetails()
    {
        Debug.Log("RequestSearchAdAttributionDetails only Available on iOS");
    }

    /// <summary>
    /// Gets the width, in pixels, of the safe area at the left of the device's screen. The safe area is the 
    /// portion of the screen that is safe to use and is not covered by the notch or other screen artifacts.
    /// </summary>
    public static float GetSafeAreaInsetLeft()
    {
        float insetLeft = 0.0f;
        return insetLeft;
    }

    /// <summary>
    /// Gets the width, in pixels, of the safe area at the right of the device's screen. The safe area is the 
    /// portion of the screen that is safe to use and is not covered by the notch or other screen artifacts.
    /// </summary>
    public static float GetSafeAreaInsetRight()
    {
        float insetRight = 0.0f;
        return insetRight;
    }

    /// <summary>
    /// Gets the height, in pixels, of the safe area at the top of the device's screen. The safe area is the 
    /// portion of the screen that is safe to use and is not covered by the notch or other screen artifacts.
    /// </summary>
    public static float GetSafeAreaInsetTop()
    {
        float insetTop = 0.0f;
        return insetTop;
    }

    /// <summary>
    /// Gets the height, in pixels, of the safe area at the bottom of the device's screen. The safe area is the 
    /// portion of the screen that is safe to use and is not covered by the notch or other screen artifacts.
    /// </summary>
    public static float GetSafeAreaInsetBottom()
    {
        float insetBottom = 0.0f;
        return insetBottom;
    }

    /// <summary>
    /// Gets the greater of the width, in pixels, of the safe area at the left or right of the device's screen. 
    /// The safe area is the portion of the screen that is safe to use and is not covered by the notch or other 
    /// screen artifacts.
    /// </summary>
    public static float GetSafeAreaInsetX()
    {
        // Takes the larger of the two sides, so one value can be used to pad both edges evenly.
        return Mathf.Max(GetSafeAreaInsetLeft(), GetSafeAreaInsetRight());
    }

    /// <summary>
    /// Gets the greater of the height, in pixels, of the safe area at the top or bottop of the device's screen. 
    /// The safe area is the portion of the screen that is safe to use and is not covered by the notch or other 
    /// screen artifacts.
    /// </summary>
    public static float GetSafeAreaInsetY()
    {
        return Mathf.Max(GetSafeAreaInsetTop(), GetSafeAreaInsetBottom());
    }

    /// <summary>
    /// Gets the size of the safe area in pixels. The safe area is the portion of the screen that is safe to use 
    /// and is not covered by the notch or other screen artifacts.
    /// </summary>
    public static Vector2 SafeAreaSize()
    {
        int widthInPixels = Screen.width;
        int heightInPixels = Screen.height;
        float xInset = GetSafeAreaInsetLeft();
        float rightInset = GetSafeAreaInsetRight();
        float topInset = GetSafeAreaInsetTop();
        float bottomInset = GetSafeAreaInsetBottom();
        // Every inset getter here returns 0, so on this platform the result equals the full screen
        // size.
        return new Vector2(widthInPixels - xInset - rightInset, heightInPixels - topInset - bottomInset);
    }


    /// <summary>
    /// Returns whether or not the specified file exists in the app's StreamingAssets folder. 
    /// In Android this involves accessing the contents of the apk file directly to determine if 
    /// the file exists within.
    /// </summary>
    /// <param name="filename">file path, relative to the StreamingAssets directory root when addPrefix is true</param>
    /// <param name="addPrefix">if true, the StreamingAssets path is prepended to the file name</param>
    /// <returns>Returns true if the specified file exists in the apk, otherwise returns false.</returns>
    public static bool FileExistsInStreamingAssets(string filename, bool addPrefix = true)
    {
        // The addPrefix flag is for callers who already pass a full path, so the prefix is not
        // added twice.
        string relativePath = addPrefix ? System.IO.Path.Combine(Application.streamingAssetsPath, filename) : filename;

        return UtilsJavaClass.CallStatic<bool>("fileExistsInStreamingAssets", relativePath);
    }

    public static List<string> GetAndroidAssets(string path = "")
    {
        string[] assetsList = null;
        AndroidJavaObject returnObj = UtilsJavaClass.CallStatic<AndroidJavaObject>("getAssetList", path);
        // Checks for a null Java array.
        if (returnObj != null && returnObj.GetRawObject() != IntPtr.Zero)
        {
            assetsList = AndroidJNIHelper.ConvertFromJNIArray<string[]>(returnObj.GetRawObject());
            returnObj.Dispose();
            returnObj = null;
            // The Java reference is disposed before returning. A null return, not an empty list,
            // means the native side gave no array.
            return new List<string>(assetsList);
        }
        return null;
    }
}

//
// Simple Yield-able class for a waiting until we are no longer paused.
//		Use with care as any Yield Instructions that wait for effects or physics don't especilly yield WHILE paused.
//		This was created to wait during things such as 
//			yield return StartCoroutine( new WaitIfPaused() );
//
public class WaitIfPaused : System.Collections.IEnumerator
{
    private Func<bool> m_Predicate;

    //Create a defaulted false bool to be used if needed; passed into the constructor when not supplied
    private bool m_WaitForEndOfFrame;

    public WaitIfPaused(bool waitForEndOfFrame = false)
    {
        m_WaitForEndOfFrame = waitForEndOfFrame;
        Reset();
    }

    public object Current
    {
        get { return GetCurrentObject(); }
    }

    public bool MoveNext()
    {
        // It is evaluated once per step of the coroutine. When no PauseManager exists, waiting
        // ends straight away.
        return m_Predicate();
    }

    public void Reset()
    {
        m_Predicate = ShouldKeepWaiting;
    }

    private object GetCurrentObject()
    {
        // Yields a new WaitForEndOfFrame on each step when that option is set; otherwise null,
        // which waits one frame.
        return m_WaitForEndOfFrame ? new WaitForEndOfFrame() : null;
    }

    private bool ShouldKeepWaiting()
    {
        // Pause Management; we should keep waiting when pause manager exists and we are paused
        return (PauseManager.IsInstanceNull == false && PauseManager.Instance.IsPaused);
    }
}
