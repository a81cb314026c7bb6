/*
 * Tracks Android runtime permissions for camera, storage and audio in static flags, and holds off
 * Everyplay initialization until storage writing is granted. On start it reads the API level
 * through JNI. Above 22 it subscribes a callback to the storage event and requests the permission;
 * otherwise it marks every permission held and initializes at once. Native code reports each
 * answer by calling PermissionRequestGranted or PermissionRequestDenied with a numeric id string,
 * which updates the flags and fires the static events. A storage denial shows a retry popup, and
 * the next popup answer after a retry quits the app.
 */
using UnityEngine;

public class Messaging : MonoBehaviour
{
    /// <summary>
    /// Static so other classes can read the permission state without a reference to this component.
    /// </summary>
    public static bool gotCamP;
    public static bool gotWriteStorageP;
    public static bool gotRecordP;

    public RecordScreen recordScreen;
    public BackgroundScreen backgroundScreen;
    /// <summary>
    /// Set once the user picks retry, so any later popup answer quits instead of asking again.
    /// </summary>
    private bool poppedUpOnce;

    public delegate void GotPermission();
    public static event GotPermission GotPermissionDel;
    public static event GotPermission AutoSignInPermissionDel;
    public static event GotPermission StoreInPermissionDel;

    // Use this for initialization
    void Start()
    {
        poppedUpOnce = false;

        if (Android6())
        {
            // Subscribed before the request so the answer reaches EveryplayInitializeCB, which
            // unsubscribes itself only after storage is granted.
            StoreInPermissionDel += EveryplayInitializeCB;
            CallNative.RequestPermission(CallNative.Permission.WRITE_EXTERNAL_STORAGE);
            gotCamP = CallNative.HasPermission(CallNative.Permission.CAMERA);
            gotRecordP = CallNative.HasPermission(CallNative.Permission.RECORD_AUDIO);
        }
        else
        {
            // Below API 23 permissions are granted at install time, so all are treated as held.
            SetPermissions(true);
            Everyplay.Initialize();
        }
    }

    public void EveryplayInitializeCB()
    {
        // Reached on both grant and denial, because both paths fire StoreInPermissionDel.
        if (gotWriteStorageP)
        {
            Everyplay.Initialize();
            StoreInPermissionDel -= EveryplayInitializeCB;
        }
        else
        {
            DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.CreateTwoButtonPopUp(Localization.Get("kNoPermissions"), Localization.Get("kStorage"), Localization.Get("kGivePermission"),
                Localization.Get("kCancel"), PermissionPopUpCB, null, PermissionPopUpCB);
        }
    }

    private void PermissionPopUpCB(GameObject obj, string data)
    {
        // The second answer quits whichever button was pressed.
        if (poppedUpOnce)
        {
            Application.Quit();
            return;
        }

        if (obj.name == "Button1")
        {
            poppedUpOnce = true;
            // The new answer comes back through PermissionRequestGranted or
            // PermissionRequestDenied, which fire this flow again.
            CallNative.RequestPermission(CallNative.Permission.WRITE_EXTERNAL_STORAGE);
            DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.PopOff();
        }
        else
        {
            DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.PopOff();
            Application.Quit();
        }
    }

    private void SetPermissions(bool t)
    {
        gotCamP = t;
        gotWriteStorageP = t;
        gotRecordP = t;
    }

    public bool Android6()
    {
        System.IntPtr versionClass = AndroidJNI.FindClass("android.os.Build$VERSION");
        System.IntPtr sdkIntField = AndroidJNI.GetStaticFieldID(versionClass, "SDK_INT", "I");
        // For example, a device reporting SDK_INT 23 makes this return true and takes the
        // runtime-request path.
        int apiLevel = AndroidJNI.GetStaticIntField(versionClass, sdkIntField);

        return apiLevel > 22; // > because used int value is from version 5.1 (api 22) and we want > 5.1
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void PictureReturnedFromAlbum(string arguments)
    {
        backgroundScreen.UserImageSelected(arguments, false);
    }

    public void SoundReturnedFromAlbum(string arguments)
    {
        StartCoroutine(recordScreen.UserSoundSelected(arguments, false, false));
    }

    private CallNative.Permission getPermission(string argument)
    {
        // Ids 0, 1 and 2 map to camera, storage and audio; a non-numeric string makes int.Parse
        // throw, and any other number throws UnityException.
        int permissionId = int.Parse(argument);
        switch (permissionId)
        {
            case 0:
                return CallNative.Permission.CAMERA;
            case 1:
                return CallNative.Permission.WRITE_EXTERNAL_STORAGE;
            case 2:
                return CallNative.Permission.RECORD_AUDIO;
            default:
                throw new UnityException("invalid permission id");
        }
    }

    public void PermissionRequestGranted(string argument)
    {
        CallNative.Permission p = getPermission(argument);
        switch (p)
        {
            case CallNative.Permission.RECORD_AUDIO:
                gotRecordP = true;
                break;
            case CallNative.Permission.CAMERA:
                gotCamP = true;
                break;
            case CallNative.Permission.WRITE_EXTERNAL_STORAGE:
                gotWriteStorageP = true;
                // Auto sign-in listeners are told only on a grant, while the storage listener is
                // told on grant and denial.
                if (AutoSignInPermissionDel != null)
                    AutoSignInPermissionDel();
                if (StoreInPermissionDel != null)
                    StoreInPermissionDel();
                break;
            default:
                break;
        }
    }

    public void PermissionRequestDenied(string argument)
    {
        CallNative.Permission p = getPermission(argument);
        switch (p)
        {
            case CallNative.Permission.RECORD_AUDIO:
                gotRecordP = false;
                break;
            case CallNative.Permission.CAMERA:
                gotCamP = false;
                break;
            case CallNative.Permission.WRITE_EXTERNAL_STORAGE:
                gotWriteStorageP = false;
                // Fired on denial so EveryplayInitializeCB can show the retry popup.
                if (StoreInPermissionDel != null)
                    StoreInPermissionDel();
                break;
            default:
                break;
        }
    }
} // Messaging
