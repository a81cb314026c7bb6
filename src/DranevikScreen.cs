/*
 * Dranevik-selection screen. At API level 22 or lower it initialises the selector at once.
 * Otherwise it waits for the permission callback and initialises only if write-storage access was
 * granted. Every selection change is reported to the app as a chosen model.
 */
using UnityEngine;
using DRANEVIK;

public class DranevikScreen : SubScreen {

	public DranevikSelector dranevikSelector;

	GoogleMobileAds.Api.BannerView bannerView;

	void awake() {
	}

	void Start () {
		base.Start();
		
		DranevikSelector.dranevikChangedEvent += OnDranevikChanged;

		int sdkLevel = GetSDKLevel();
		if(sdkLevel <= 22) {
			dranevikSelector.Init();
		} else {
			Messaging.AutoSignInPermissionDel += AutoLoginPermissions;
		}
	}

	/// <summary>
	/// Unsubscribes itself after the first call, whether or not access was granted.
	/// </summary>
	public void AutoLoginPermissions() {
		if(Messaging.gotWriteStorageP) {
			dranevikSelector.Init();
		}
		Messaging.AutoSignInPermissionDel -= AutoLoginPermissions;
	}

	public static int GetSDKLevel()
	{
		// Reads the static SDK_INT field of android.os.Build.VERSION through JNI.
		System.IntPtr versionClass = AndroidJNI.FindClass("android.os.Build$VERSION");
		System.IntPtr sdkIntField = AndroidJNI.GetStaticFieldID(versionClass, "SDK_INT", "I");
		int apiLevel = AndroidJNI.GetStaticIntField(versionClass, sdkIntField);
		return apiLevel;
	}
	void OnDestroy() {
		DranevikSelector.dranevikChangedEvent -= OnDranevikChanged;
		Messaging.AutoSignInPermissionDel -= AutoLoginPermissions;
	}

	public void OnDranevikChanged() {
		videoApp.ModelChosen();
	}
	protected override void OnEnter ()
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("DranevikScreen:Opened");
	}

	protected override void OnExit ()
	{

	}
}
