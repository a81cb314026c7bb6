/*
 * Base class for app screens that tracks whether the screen is showing. Setting IsCurrent moves
 * the whole object tree to the app's on or off layer and toggles every UIPanel in it. It also
 * calls OnEnter or OnExit and shows or hides the banner. Start localises the listed labels by
 * treating their text as keys.
 */
using UnityEngine;
using System.Collections;

public class SubScreen : MonoBehaviour {

	public string headerStringKey;

	public VideoApp videoApp;

	public UILabel[] localiseMe;

	public bool hasAdBanner;

	bool isCurrent;

	protected void Start () {

		isCurrent = true;
		// isCurrent is forced true first so the setter does not return early and really runs the
		// off branch, hiding the screen at start.
		IsCurrent = false;
		foreach(UILabel localisableLabel in localiseMe) {
			if(localisableLabel != null) {
				localisableLabel.text = Localization.Get(localisableLabel.text);
			}
		}
	}
	
	public bool IsCurrent {
		get {
			return isCurrent;
		} set {
			if(isCurrent == value) {
				return;
			}
			isCurrent = value;
			if(isCurrent) {
				ChangeLayersRecursively(transform, videoApp.onLayerValue, true);
				OnEnter();
				if(hasAdBanner) {
					SelectionIterator.ShowBanner();
				} else {
					SelectionIterator.HideBanner();
				}
			} else {
				ChangeLayersRecursively(transform, videoApp.offLayerValue, false);
				OnExit();
			}
		}
	}

	void ChangeLayersRecursively(Transform t, int layer, bool enable) {
		// Each level's own panel is toggled.
		UIPanel panel = t.GetComponent<UIPanel>();
		if(panel != null) {
			panel.enabled = enable;
		}
		t.gameObject.layer = layer;
		foreach(Transform child in t) {
			ChangeLayersRecursively(child, layer, enable);
		}
	}

	public void ResetScrollView(UIScrollView scrollView) {
		StartCoroutine(DelayedResetScrollView(scrollView));
	}

	/// <summary>
	/// The reset happens only after two end-of-frame waits, not when ResetScrollView is called.
	/// </summary>
	System.Collections.IEnumerator DelayedResetScrollView(UIScrollView scrollView) {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		scrollView.ResetPosition();
	}

	protected virtual void OnEnter() {

	}

	protected virtual void OnExit() {

	}
}
