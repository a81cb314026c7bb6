/*
 * Wraps native platform features behind static methods that return neutral defaults when the app
 * is not running on the matching platform. On Android, most methods reuse one cached
 * AndroidJavaClass for the plugin activity class. They invoke a static Java method named by a
 * string and pass their arguments through JNI. A few methods instead reach the running Unity
 * activity and call instance methods on it. On iOS, only the image-save call goes to a native
 * function linked into the player. The static fields are the only shared state, and callers need
 * no setup call first: every method that uses the cached class fills it itself.
 */
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// All members are static, so callers use the class without creating an instance, and the cached
/// JNI references below are shared by every caller.
/// </summary>
public class CallNative {

    /// <summary>
    /// The Java side receives these as plain ints (CAMERA = 0, WRITE_EXTERNAL_STORAGE = 1, RECORD_AUDIO = 2), so
    /// reordering or inserting members changes which permission is checked or requested.
    /// </summary>
    public enum Permission
    {
        CAMERA,
        WRITE_EXTERNAL_STORAGE,
        RECORD_AUDIO
    }

  /// <summary>
  /// Gates most diagnostic logging, though a few methods log unconditionally. It is private and
  /// never reassigned in this class, so silencing the logs means editing this initializer.
  /// </summary>
  private static bool bDebug = true;
  
  /// <summary>
  /// The "__Internal" library name makes Unity bind this extern to a symbol linked statically into
  /// the iOS player, so _SaveImage must exist in the native code built with the app.
  /// </summary>
  [DllImport ("__Internal")] private static extern int _SaveImage(string str);

  /// <summary>
  /// On iPhone, returns whatever int the native function yields. Everywhere else, including the
  /// editor, it does nothing and returns 0.
  /// </summary>
  public static int SaveImageToCameraRoll(string path)
  {
    if (Application.platform == RuntimePlatform.IPhonePlayer)
      return _SaveImage(path);
    return 0;
  }
  
  /// <summary>
  /// Created on first use by SetDranevikPluginJavaClass and then kept for the life of the process.
  /// Nearly every Android wrapper below reads this field directly after calling that method.
  /// </summary>
  private static AndroidJavaClass dranevikPluginJavaClass;
  /// <summary>
  /// Holds the object returned by the Java class's static "instance" method. Only
  /// SetDranevikPluginInstance fills it.
  /// </summary>
  private static AndroidJavaObject dranevikPluginInstance;


  /// <summary>
  /// Creates the class reference on the first call and returns the cached one afterwards, so the
  /// JNI class lookup by fully qualified name happens once per process. Callers mostly ignore the
  /// return value and read the field instead.
  /// </summary>
  private static AndroidJavaClass SetDranevikPluginJavaClass() {
    if (dranevikPluginJavaClass == null) {
      dranevikPluginJavaClass = new AndroidJavaClass ("com.DRANEVIK.VMV.DRANEVIKActivity");
    }
	return dranevikPluginJavaClass;
  }
  /// <summary>
  /// Loads the class first because the instance comes from a static call on that class. It then
  /// caches the returned object so later calls skip the JNI call.
  /// </summary>
  private static AndroidJavaObject SetDranevikPluginInstance() {
    SetDranevikPluginJavaClass ();
    if (dranevikPluginInstance == null) {
      if (bDebug)
        Debug.Log ("Creating plugin instace");
      dranevikPluginInstance = dranevikPluginJavaClass.CallStatic<AndroidJavaObject> ("instance");
    }
    return dranevikPluginInstance;
  }
  
  /// <summary>
  /// Returns the Java string on Android. It returns an empty string on any other platform or when
  /// the class reference is null, so callers cannot tell "not Android" from an empty answer.
  /// </summary>
  public static string GetCountryCode()
  {
    string countryCode = string.Empty;
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - GetCountryCode");
        countryCode = dranevikPluginJavaClass.CallStatic<string> ("GetCountryCode");
        if (bDebug)
          Debug.Log ("Country Code: " + countryCode);
      }
    }
    return countryCode;
  }
  
  /// <summary>
  /// Returns nothing, so the caller gets no sign of whether the Java side acted on the file name.
  /// </summary>
  public static void OpenFolder(string filename)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - OpenFolder " + filename);
        dranevikPluginJavaClass.CallStatic ("OpenFolder", filename);
      }
    }
  }
  
  /// <summary>
  /// Same pattern as GetCountryCode: an empty string unless the Java call runs, with the result
  /// logged only when bDebug is set.
  /// </summary>
  public static string GetPhoneNumber()
  {
    string phoneNumber = string.Empty;
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - GetPhoneNumber");
        phoneNumber = dranevikPluginJavaClass.CallStatic<string> ("GetPhoneNumber");
        if (bDebug)
          Debug.Log ("Phone Number: " + phoneNumber);
      }
    }
    return phoneNumber;
  }

  /// <summary>
  /// Unity resolves the Java method by name plus a signature built from the argument types, so the
  /// three strings must match the Java parameter list in count, type and order.
  /// </summary>
  public static void SendEmail(string emailAddress, string emailSubject, string emailText)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendEmail");
        
        dranevikPluginJavaClass.CallStatic ("SendEmail", emailAddress, emailSubject, emailText);
      }
    }
  }

    /// <summary>
    /// Converts the enum to its int code and returns the Java boolean. Off Android or with a null
    /// class it returns false, so every permission reads as not granted there.
    /// </summary>
    public static bool HasPermission(Permission permission) {
        if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null)
      {
          // The cast gives the declaration index. For example, RECORD_AUDIO becomes 2, which is
          // the value the Java side must expect.
          int permissionValue = (int) permission;


          if (bDebug)
                  Debug.Log ("Calling Static dranevikPluginJavaClass method - HasPermission");
                return dranevikPluginJavaClass.CallStatic<bool> ("HasPermission", permissionValue);
      }
    }

    return false;

  }

    /// <summary>
    /// Sends the same int code that HasPermission uses. It returns nothing, so the outcome can only
    /// be read back later through HasPermission.
    /// </summary>
    public static void RequestPermission(Permission permission)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            SetDranevikPluginJavaClass();
            if (dranevikPluginJavaClass != null)
            {
                int permissionValue = (int)permission;
                if (bDebug)
                    Debug.Log("Calling Static dranevikPluginJavaClass method - RequestPermission");
                dranevikPluginJavaClass.CallStatic("RequestPermission", permissionValue);
            }
        }
    }

  /// <summary>
  /// The file is passed only by name as a fourth string; locating and attaching it is left to the
  /// Java method.
  /// </summary>
  public static void SendEmailWithAttachment(string emailAddress, string emailSubject, string emailText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendEmailWithAttachment");
        
        dranevikPluginJavaClass.CallStatic ("SendEmailWithAttachment", emailAddress, emailSubject, emailText, exportFileName);
      }
    }
  }

  /// <summary>
  /// Three strings are forwarded in the order number, text, file name, matching the Java parameter
  /// order.
  /// </summary>
  public static void SendSMSWithAttachment(string smsNumber, string smsText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendSMSWithAttachment");

        dranevikPluginJavaClass.CallStatic ("SendSMSWithAttachment", smsNumber, smsText, exportFileName);
      }
    }
  }

  /// <summary>
  /// This method and the share methods below it share one shape: three strings are forwarded in
  /// order to a static Java method of the same name. They differ only in that name, so each one
  /// depends on the Java class defining exactly that method.
  /// </summary>
  public static void SendToGooglePlusWithAttachment(string plusContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendToGooglePlusWithAttachment");

        dranevikPluginJavaClass.CallStatic ("SendToGooglePlusWithAttachment", plusContact, msgText, exportFileName);
      }
    }
  }

  /// <summary>
  /// Same as the method above, but targets the Java entry point whose name marks a video
  /// attachment.
  /// </summary>
  public static void SendToGooglePlusWithVideoAttachment(string plusContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendToGooglePlusWithVideoAttachment");

        dranevikPluginJavaClass.CallStatic ("SendToGooglePlusWithVideoAttachment", plusContact, msgText, exportFileName);
      }
    }
  }

/// <summary>
/// Forwards contact, text and file name unchanged; nothing is returned, so delivery status never
/// reaches Unity.
/// </summary>
public static void SendToFacebookWithAttachment(string facebookContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendToFacebookWithAttachment");
        
        dranevikPluginJavaClass.CallStatic ("SendToFacebookWithAttachment", facebookContact, msgText, exportFileName);
      }
    }
  }


  /// <summary>
  /// Video counterpart of the method above, using the same three-string argument order.
  /// </summary>
  public static void SendToFacebookWithVideoAttachment(string facebookContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendToFacebookWithVideoAttachment");
        
        dranevikPluginJavaClass.CallStatic ("SendToFacebookWithVideoAttachment", facebookContact, msgText, exportFileName);
      }
    }
  }

  /// <summary>
  /// Logs only when bDebug is set, then forwards the three strings in order.
  /// </summary>
  public static void SendToFacebookMessengerWithVideoAttachment(string facebookContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendToFacebookMessengerWithVideoAttachment");
        
        dranevikPluginJavaClass.CallStatic ("SendToFacebookMessengerWithVideoAttachment", facebookContact, msgText, exportFileName);
      }
    }
  }

  /// <summary>
  /// Unlike most wrappers here, it logs nothing. It returns false off Android or when the class is
  /// null, so those cases read as a normal launch.
  /// </summary>
  public static bool WasLaunchedFromFacebookMessenger()
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        return dranevikPluginJavaClass.CallStatic<bool> ("WasLaunchedFromFacebookMessenger");
      }
    }
    return false;
  }

  /// <summary>
  /// Logs nothing and returns nothing; whatever happens to the app afterwards is decided entirely
  /// on the Java side.
  /// </summary>
  public static void QuitBackToMessenger()
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        dranevikPluginJavaClass.CallStatic ("QuitBackToMessenger");
      }
    }
  }

  /// <summary>
  /// The chained call is split across lines but behaves like the other three-string share calls.
  /// </summary>
  public static void SendToTwitterWithAttachment(string twitterContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendToTwitterWithAttachment");
        
        dranevikPluginJavaClass
          .CallStatic ("SendToTwitterWithAttachment", twitterContact, msgText, exportFileName);
      }
    }
  }

  /// <summary>
  /// Video variant with the same argument order as the method above.
  /// </summary>
  public static void SendToTwitterWithVideoAttachment(string twitterContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendToTwitterWithVideoAttachment");
        
        dranevikPluginJavaClass
          .CallStatic ("SendToTwitterWithVideoAttachment", twitterContact, msgText, exportFileName);
      }
    }
  }

  /// <summary>
  /// Same pattern; the braces around the log change nothing about behavior.
  /// </summary>
  public static void SendToVineWithVideoAttachment(string vineContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
          if (bDebug)
          {
              Debug.Log("Calling Static dranevikPluginJavaClass method - SendToVineWithVideoAttachment");
          }
        dranevikPluginJavaClass
          .CallStatic ("SendToVineWithVideoAttachment", vineContact, msgText, exportFileName);
      }
    }
  }

  /// <summary>
  /// The first parameter, whatever its name, is forwarded as the first argument of this method's
  /// own Java entry point.
  /// </summary>
  public static void SendToInstagramWithVideoAttachment(string vineContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendToInstagramWithVideoAttachment");
        
        dranevikPluginJavaClass
          .CallStatic ("SendToInstagramWithVideoAttachment", vineContact, msgText, exportFileName);
      }
    }
  }

  /// <summary>
  /// Same three-string forwarding to a differently named Java method.
  /// </summary>
  public static void SendToYoutubeWithVideoAttachment(string vineContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendToYoutubeWithVideoAttachment");
        
        dranevikPluginJavaClass
          .CallStatic ("SendToYoutubeWithVideoAttachment", vineContact, msgText, exportFileName);
      }
    }
  }

  /// <summary>
  /// Forwards the same three strings to the "SendToAnyShare" Java method and reports nothing back.
  /// </summary>
  public static void SendToAnyShare(string anyShareContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendToAnyShare");
        
        dranevikPluginJavaClass
          .CallStatic ("SendToAnyShare", anyShareContact, msgText, exportFileName);
      }
    }
  }

  /// <summary>
  /// Video variant of SendToAnyShare with the same argument order.
  /// </summary>
  public static void SendToAnyShareVideo(string anyShareContact, string msgText, string exportFileName)
  {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - SendToAnyShareVideo");
        
        dranevikPluginJavaClass
          .CallStatic ("SendToAnyShareVideo", anyShareContact, msgText, exportFileName);
      }
    }
  }

  /// <summary>
  /// Skips the cached plugin class: it fetches UnityPlayer.currentActivity and calls an instance
  /// method, so the running activity itself must define RequestPictureFromAlbum. Both JNI
  /// references are disposed right after the call instead of waiting for garbage collection.
  /// </summary>
  public static void RequestPictureFromAlbum() {
    // This log is not gated by bDebug, so it appears on every platform, even where nothing else
    // happens.
    Debug.Log ("Called Static CallNative method - StaticRequestPictureFromAlbum");
    if (Application.platform == RuntimePlatform.Android)
    {
      AndroidJavaClass activityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
      AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
      activity.Call ("RequestPictureFromAlbum");      
      activity.Dispose ();
      activityClass.Dispose ();
    }
  }

  /// <summary>
  /// Same path as RequestPictureFromAlbum with a different activity method name, again disposing
  /// both references after the call.
  /// </summary>
  public static void RequestSoundFromAlbum() {
    
    Debug.Log ("Called Static CallNative method - RequestSoundFromAlbum");
    if (Application.platform == RuntimePlatform.Android)
    {
      AndroidJavaClass activityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
      AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
      activity.Call ("RequestSoundFromAlbum");      
      activity.Dispose ();
      activityClass.Dispose ();
    }
  }
  
  /// <summary>
  /// This is the one wrapper that logs an error when the class reference is null; the others skip
  /// silently in that case.
  /// </summary>
  public static void GetPicture()
  {
    Debug.Log ("Called Static CallNative method - GetPicture");
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static Class method - GetPicture");
        dranevikPluginJavaClass.CallStatic ("GetPicture");
      } else {
        Debug.LogError ("No class");
      }
    }
  }

  /// <summary>
  /// Returns the Java int on Android and 0 elsewhere. LoadImageFromFile halves this value to choose
  /// its target size.
  /// </summary>
  public static int GetMaxTextureSize() {
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      return dranevikPluginJavaClass.CallStatic<int> ("GetMaxTextureSize");
    }
    return 0;
  }

  /// <summary>
  /// The Java method name starts in lower case, and JNI lookup is case-sensitive, so the string
  /// must stay exactly as written. Off Android it returns the literal "Not Implemented", not an
  /// empty string.
  /// </summary>
  public static string GetGLErrorString() {
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      return dranevikPluginJavaClass.CallStatic<string>("getGLErrorString");
    }
    return "Not Implemented";
  }
  
  /// <summary>
  /// Loads an image on the Java side and creates a Texture2D whose longer side equals half the
  /// device's maximum texture size. It passes the texture's native handle to Java, then releases
  /// the Java image. It returns null off Android or when loading fails.
  /// </summary>
  public static Texture2D LoadImageFromFile(string url) {
    
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      Texture2D tex = null;
      // CallStatic takes a params object array, so this array supplies url as the single argument.
      object[] parms = new object[] {url};
      bool loaded = dranevikPluginJavaClass.CallStatic<bool>("LoadImage", parms);
      if (loaded) {
        // Reads back the image that LoadImage stored in a static Java field. Only its dimensions
        // are used here, and the local reference is disposed at once.
        AndroidJavaObject androidImage = dranevikPluginJavaClass.GetStatic<AndroidJavaObject>("loadedImage");
        // Held as floats so the ratio below is fractional rather than integer division.
        float imgWidth = androidImage.Call<int>("getWidth");
        float imgHeight = androidImage.Call<int>("getHeight");
        androidImage.Dispose();
        // The target for the longer side is half the maximum; for example, a maximum of 4096 gives
        // 2048.
        float maxSize = GetMaxTextureSize() / 2.0f;
        float ratio = 1.0f;
        // Scales so the longer side reaches maxSize while keeping the aspect ratio, and equal
        // sides take the width branch. For example, 3000x4000 with maxSize 2048 gives ratio 0.512,
        // or 1536x2048. Smaller images are scaled up: 500x250 gives 4.096, or 2048x1024.
        if (imgWidth < imgHeight)
          ratio = maxSize / imgHeight;
        else
          ratio = maxSize / imgWidth;
        // Adding 0.5 before the int cast rounds positive values to the nearest integer, so 1535.6
        // becomes 1536. The third slot stays null until the texture exists.
        parms = new object[] {(int)(ratio * imgWidth + 0.5f), (int)(ratio * imgHeight + 0.5f), null};
        if (bDebug)
          Debug.Log("Desired Image Size: " + (int)parms[0] + "x" + (int)parms[1]);
		tex = new Texture2D ((int)parms [0], (int)parms [1]);
		// Boxes the graphics API handle of the new texture into the third argument slot, which is
		// how the Java side is told which texture to target.
		parms[2] = tex.GetNativeTextureID();
		    
		// Java receives width, height and handle in that order, the same order as the array built
		// above.
		dranevikPluginJavaClass.CallStatic ("BindImageToID", parms);
        // Runs last so the image loaded by LoadImage stays in place for the whole BindImageToID
        // call.
        dranevikPluginJavaClass.CallStatic("UnLoadImage");
      }
      // tex is still null here when LoadImage returned false.
      return tex;
    }
    return null;
  }
  
  /// <summary>
  /// Returns nothing; whether and how the app restarts is decided by the Java method.
  /// </summary>
  public static void RestartApp() {
    if (Application.platform == RuntimePlatform.Android) {
      SetDranevikPluginJavaClass ();
      if (dranevikPluginJavaClass != null) {
        if (bDebug)
          Debug.Log ("Calling Static dranevikPluginJavaClass method - RestartApp");
        dranevikPluginJavaClass.CallStatic ("RestartApp");
      }
    }
  }
  
  /// <summary>
  /// Logs only when bDebug is set; the clearing itself happens entirely on the Java side.
  /// </summary>
  public static void ClearApplicationData()
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - ClearApplicationData");
      dranevikPluginJavaClass.CallStatic("ClearApplicationData");
      }
    }
  }
  
  /// <summary>
  /// On Android, asks Java for the path. The Windows editor gets "C:" and the macOS editor gets
  /// "Library", so path-building code still gets a prefix during editor runs. Any other platform
  /// gets an empty string.
  /// </summary>
  public static string GetExternalStorageDir()
  {
    string extStorageDir = string.Empty;
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - GetExternalStorageDir");
      extStorageDir = dranevikPluginJavaClass.CallStatic<string>("GetExternalStorageDir");
        if (bDebug)
          Debug.Log("External Storage Dir: " + extStorageDir);
      }
    }
    else if (Application.platform == RuntimePlatform.WindowsEditor)
	  extStorageDir = "C:";
	else if (Application.platform == RuntimePlatform.OSXEditor)
      extStorageDir = "Library";
    return extStorageDir;
  }  

  /// <summary>
  /// This getter and the three directory getters below return the Java-provided path on Android and
  /// an empty string anywhere else, with no editor fallback, unlike GetExternalStorageDir.
  /// </summary>
  public static string GetFilesDir()
  {
    string filesDir = string.Empty;
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - GetFilesDir");
      filesDir = dranevikPluginJavaClass.CallStatic<string>("GetFilesDir");
        if (bDebug)
          Debug.Log("Files Dir: " + filesDir);
      }
    }
    return filesDir;
  }  

  /// <summary>
  /// Same pattern as GetFilesDir, logging the returned path when bDebug is set.
  /// </summary>
  public static string GetCacheDir()
  {
    string extCacheDir = string.Empty;
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - GetCacheDir");
      extCacheDir = dranevikPluginJavaClass.CallStatic<string>("GetCacheDir");
        if (bDebug)
          Debug.Log("CacheDir: " + extCacheDir);
      }
    }
    return extCacheDir;
  }  

  /// <summary>
  /// Empty string off Android, so paths joined onto the result become relative there.
  /// </summary>
  public static string GetPicturesDir()
  {
    string picturesDir = string.Empty;
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - GetPicturesDir");
      picturesDir = dranevikPluginJavaClass.CallStatic<string>("GetPicturesDir");
        if (bDebug)
          Debug.Log("PicturesDir: " + picturesDir);
      }
    }
    return picturesDir;
  }  

  /// <summary>
  /// Same Android-only lookup; the editor also gets an empty string.
  /// </summary>
  public static string GetVideosDir()
  {
    string videosDir = string.Empty;
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - GetVideosDir");
      videosDir = dranevikPluginJavaClass.CallStatic<string>("GetVideosDir");
        if (bDebug)
          Debug.Log("VideosDir: " + videosDir);
      }
    }
    return videosDir;
  }
  
  /// <summary>
  /// Passes only the file name; which media index gets updated is up to the Java method.
  /// </summary>
  public static void RefreshGallery(string fileName)
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - RefreshGallery");
      dranevikPluginJavaClass.CallStatic("RefreshGallery", fileName);
      }
    }
  }
  
  /// <summary>
  /// Forwards the file name unchanged and returns nothing to Unity.
  /// </summary>
  public static void ViewImage(string fileName)
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - ViewImage");
      dranevikPluginJavaClass.CallStatic("ViewImage", fileName);
      }
    }
  }

  /// <summary>
  /// Returns false off Android, so editor runs see no network through this method and the two
  /// below.
  /// </summary>
  public static bool IsNetworkAvailable()
  {
    bool networkAvailable = false;
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - IsNetworkAvailable");
        networkAvailable = dranevikPluginJavaClass.CallStatic<bool>("IsNetworkAvailable");
      }
    }
    return networkAvailable;
  }
  
  /// <summary>
  /// Same default of false; true only when the Java method reports it.
  /// </summary>
  public static bool IsWifiNetworkAvailable()
  {
    bool networkAvailable = false;
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - IsWifiNetworkAvailable");
        networkAvailable = dranevikPluginJavaClass.CallStatic<bool>("IsWifiNetworkAvailable");
      }
    }
    return networkAvailable;
  }
  
  /// <summary>
  /// Same pattern as the two network checks above, with its own Java entry point.
  /// </summary>
  public static bool IsMobileNetworkAvailable()
  {
    bool networkAvailable = false;
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - IsMobileNetworkAvailable");
        networkAvailable = dranevikPluginJavaClass.CallStatic<bool>("IsMobileNetworkAvailable");
      }
    }
    return networkAvailable;
  }

/// <summary>
/// Returns false on any other platform, so a check off Android always reads as not installed.
/// </summary>
public static bool IsPackageInstalled(string packageName)
  {
    bool isInstalled = false;
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - IsPackageInstalled");
        isInstalled = dranevikPluginJavaClass.CallStatic<bool>("IsPackageInstalled", packageName);
      }
    }
    return isInstalled;
  }

  /// <summary>
  /// Returns 0 off Android or when the class is null, a value the Java side can also return in
  /// principle.
  /// </summary>
  public static int GetVersionCode()
  {
    int versionCode = 0;
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - GetVersionCode");
        versionCode = dranevikPluginJavaClass.CallStatic<int>("GetVersionCode");
      }
    }
    return versionCode;
  }

  /// <summary>
  /// Forwards the package name and reports no result.
  /// </summary>
  public static void LaunchApp(string packageName)
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - LaunchApp");
      dranevikPluginJavaClass.CallStatic("LaunchApp", packageName);
      }
    }
  }

  /// <summary>
  /// Both arrays go to Java as string arrays in one call. Any pairing of names with values is left
  /// to the Java method.
  /// </summary>
  public static void LaunchAppWithParameters(string packageName, string[] paramNames, string[] paramValues)
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      SetDranevikPluginJavaClass ();
      if(dranevikPluginJavaClass != null) {
        if(bDebug)
          Debug.Log("Calling Static dranevikPluginJavaClass method - LaunchApp");
      dranevikPluginJavaClass.CallStatic("LaunchAppWithParameters", packageName, paramNames, paramValues);
      }
    }
  }

  /// <summary>
  /// Reads through an instance method on the current activity rather than the plugin class. Off
  /// Android it returns null rather than an empty string, so callers must handle null here.
  /// </summary>
  public static string GetApplicationParameter(string paramName)
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      AndroidJavaClass activityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
      AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
      // The Java string result is returned directly, with no logging and no fallback value.
      string paramValue = activity.Call<string> ("GetApplicationParameter", paramName);      
      return paramValue;
    }
    return null;
  }
  
}
