using UnityEngine;

/// <summary>
/// The selfie camera place: TurnOn moves the main camera here, TurnOff puts it back.
/// </summary>
public class CameraAnchor : MonoBehaviour {

	public static CameraAnchor instance;

	bool on = false;
	Vector3 homePosition;
	Quaternion homeRotation;

	void Awake() {
		instance = this;
	}

	public void TurnOn() {
		Transform cam = Camera.main.transform;
		if(!on) {
			on = true;
			homePosition = cam.position;
			homeRotation = cam.rotation;
		}
		cam.position = transform.position;
		cam.rotation = transform.rotation;
	}

	public void TurnOff() {
		if(!on) {
			return;
		}
		on = false;
		Camera.main.transform.position = homePosition;
		Camera.main.transform.rotation = homeRotation;
	}
}
