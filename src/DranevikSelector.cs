using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Makes a freshly loaded Model the avatar and tells the screens; the choice is saved under
/// "SelectedDranevik" ("Ios" plus a preset index, or a model file's name).
/// </summary>
public class DranevikSelector : MonoBehaviour {

	public static Model model;
	public static string dranevikSelectedString;

	public static Action dranevikChangedEvent;
	public static Action<Sex> dranevikSexChangedEvent;

	public ModelLoader modelLoader;
	public GameObject rootObject;

	/// <summary>
	/// Loads a saved custom model; saved presets are left to IOSCastMenu. Call once storage may be
	/// read.
	/// </summary>
	public void Init() {
		string saved = PlayerPrefs.GetString("SelectedDranevik", "Ios0");
		if(saved.StartsWith("Ios")) {
			return;
		}
		string path = Path.Combine(CallNative.GetExternalStorageDir(), saved);
		if(!File.Exists(path)) {
			Debug.LogError("Could not find model: " + path);
			return;
		}
		DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.Busy = true;
		dranevikSelectedString = Path.GetFileName(path);
		modelLoader.ImportAsync(rootObject, File.ReadAllBytes(path), CustomModelLoaded, false);
	}

	void CustomModelLoaded(Model _model) {
		if(_model == null) {
			Debug.LogError("Could not load model: " + dranevikSelectedString);
			DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.Busy = false;
			return;
		}
		model = _model;
		SetDranevik();
	}

	/// <summary>
	/// Gives the new model the controllers for its sex, then tells the listeners, sex first.
	/// </summary>
	public void SetDranevik() {
		bool female = model.sex == Sex.Girl;
		model.animator.runtimeAnimatorController = AnimationProvider.ControllerProvider(female);
		model.faceAnimator.runtimeAnimatorController = AnimationProvider.FaceControllerProvider(female);

		if(dranevikSexChangedEvent != null) {
			dranevikSexChangedEvent(model.sex);
		}
		if(dranevikChangedEvent != null) {
			dranevikChangedEvent();
		}
		AnimationProvider.SetAnimationAfterSexChange();

		DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.Busy = false;
	}

	public static void DestroyOldModel() {
		if(model != null) {
			Destroy(model.gameObject);
		}
	}

	/// <summary>
	/// Presets are stored as their index, custom models as their file name.
	/// </summary>
	public static string DranevikSelectedReadableString() {
		int index;
		if(string.IsNullOrEmpty(dranevikSelectedString)) {
			return "None";
		}
		if(int.TryParse(dranevikSelectedString, out index)) {
			return "Ios" + index;
		}
		return dranevikSelectedString;
	}
}
