/*
 * Moves, turns and scales Avatar from drag, twist and pinch gesture messages. Each handler does
 * nothing until AcceptInput(true), ignores gestures that started off ignoreSelection when one is
 * set, and raises onTouching. Setup records the avatar's local pose and arms the drag offset;
 * Terminate restores that pose. A pinch stops the current drag, and dragging waits for a new drag
 * start.
 */
using UnityEngine;

public class TouchHandler : MonoBehaviour 
{
	public void AcceptInput (bool _value)
	{
		acceptingDrag = acceptingPinch = acceptingTwist = _value;
	}

	public event System.Action onTouching;
	
	private bool acceptingDrag = false;
	private bool acceptingTwist = false;
	private bool acceptingPinch = false;
	
	public GameObject ignoreSelection;
	
	public float dragSensitivity = 1f;
	public float twistSensitivity = 2.5f;
	public float pinchSensitivity = (1f/4f);
	[SerializeField]
	private Transform Avatar;

	/// <summary>
	/// The turn as a fraction from 0 to 1; 0.5 maps to a y angle of 0.
	/// </summary>
	private float mRotation = 0.5f;
	private Vector3 mDragDiff = Vector3.zero;
	private Vector3 mTransOffset;
	private bool mGrabTrans = false;
	private float mAvatarHeight;
	private bool mDragging = false;
	private bool mPinching = false;
	private Vector3 mAvatarPosition;
	private Quaternion mAvatarRotation;

	public void Setup()
	{
		mDragDiff = Vector3.zero;
		mGrabTrans = true;
		mAvatarHeight = 1.77f;
		mAvatarPosition = Avatar.localPosition;
		mAvatarRotation = Avatar.localRotation;
	}

	/// <summary>
	/// Restores the pose stored in mAvatarPosition and mAvatarRotation, with the twist's turn in
	/// step, and resets scale to 1.
	/// </summary>
	public void Terminate()
	{
		Avatar.transform.localPosition = mAvatarPosition;
		Avatar.transform.localRotation = mAvatarRotation;
		// Keeps the twist state in step with the restored angle: y 90 gives (90/360 + 1) % 1 =
		// 0.25, and the twist formula maps 0.25 back to 90.
		mRotation = ((180f - Avatar.transform.localEulerAngles.y) / 360f + 1f) % 1f;
		Avatar.transform.localScale = Vector3.one;
	}

	private bool IgnoreSelection(GameObject selection)
	{
		if (selection != ignoreSelection && ignoreSelection != null)
		{
			return true;
		}

		return false;
	}
	
	void OnScreenDrag(DragGesture gesture)
	{
		if (gesture == null)
		{
			return;
		}
		if (!acceptingDrag || IgnoreSelection(gesture.StartSelection))
		{
			return;
		}
		if (onTouching != null)
		{
			onTouching();
		}

		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			// A normal along z through y=1 gives the z=0 plane.
			Plane groundPlane = new Plane(Vector3.forward, Vector3.up);
			float rayDistance;
			Ray ray = Camera.main.ScreenPointToRay(gesture.Position);
			if (groundPlane.Raycast(ray, out rayDistance))
			{
				Vector3 hit = ray.GetPoint(rayDistance);
				// The offset from touch to avatar, flattened to that plane.
				mDragDiff = Avatar.transform.position - hit;
				mDragDiff = new Vector3(mDragDiff.x, mDragDiff.y, 0);
				mDragging = true;
			}
		}
		else if (gesture.Phase == ContinuousGesturePhase.Updated)
		{
			Plane groundPlane = new Plane(Vector3.forward, Vector3.up);
			float rayDistance;
			Ray ray = Camera.main.ScreenPointToRay(gesture.Position);
			if (groundPlane.Raycast(ray, out rayDistance))
			{
				Vector3 hit = ray.GetPoint(rayDistance);
				if (!mPinching && mDragging)
				{
					// The first update captures mTransOffset so the avatar does not jump; later
					// touches move it by dragSensitivity times the touch motion, so 0.1 of motion
					// at sensitivity 2 moves it 0.2.
					if (mGrabTrans)
					{
						mGrabTrans = false;
						mTransOffset = dragSensitivity * (hit + mDragDiff) - Avatar.localPosition;
					}
					Avatar.transform.localPosition = dragSensitivity * (hit + mDragDiff) - mTransOffset;
				}
			}
		}
		else
		{
			// Any other phase ends the drag and re-arms the offset capture.
			mDragging = false;
			mGrabTrans = true;
		}
	}
	
	void OnScreenTwist(TwistGesture gesture)
	{
		if (gesture == null)
		{
			return;
		}
		if (!acceptingTwist || IgnoreSelection(gesture.StartSelection))
		{
			return;
		}
		if (onTouching != null)
		{
			onTouching();
		}
		
		float amount = gesture.DeltaRotation * twistSensitivity;
		// Wraps into 0..1: 0.95 plus a 36-degree twist at 2.5 (a 0.25 turn) gives 0.2, so y is 180
		// - 72 = 108.
		if ((mRotation + (amount / 360f)) > 1)
		{
			mRotation = mRotation + (amount / 360f) - 1; 
		}
		else if ((mRotation + (amount / 360f)) < 0)
		{
			mRotation = 1 + (mRotation + (amount / 360f));	
		}
		else
		{
			mRotation += amount / 360f;
		}
		Avatar.transform.localEulerAngles = new Vector3(0f, 180f - (mRotation * 360f), 0);
	}
	
	void OnScreenPinch(PinchGesture gesture)
	{
		if (gesture == null)
		{
			return;
		}
		if (!acceptingPinch || IgnoreSelection(gesture.StartSelection))
		{
			return;
		}
		if (onTouching != null)
		{
			onTouching();
		}
		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			// Pinch start cancels the drag; it resumes only on a new drag start.
			mPinching = true;
			mDragging = false;
		}
		else if (gesture.Phase == ContinuousGesturePhase.Updated)
		{
			if (mPinching)
			{
				mDragging = false;
				float scale = Avatar.transform.localScale.x;
				float height = mAvatarHeight / (1 / scale);

				Plane groundPlane = new Plane(Vector3.forward, Avatar.localPosition);
				float rayDistance;
				Ray ray = Camera.main.ScreenPointToRay(gesture.Position);
				groundPlane.Raycast(ray, out rayDistance);
				Vector3 hit = ray.GetPoint(rayDistance);
				// The touch's height on the unscaled avatar; after scaling, pos.y puts that point
				// back under the fingers. With scale 1, pos.y 0 and hit.y 1, a new scale of 1.5
				// sets pos.y to -0.5.
				height = (hit.y - Avatar.localPosition.y) * (1 / scale);
				// A 4 cm change adds 1 at the default sensitivity, clamped to 0.2..2.
				scale += FingerGesturesExtensions.Centimeters(gesture.Delta) * pinchSensitivity;
				scale = Mathf.Clamp(scale, 0.2f, 2);
				Avatar.transform.localScale = scale * Vector3.one;

				Vector3 pos = Avatar.transform.localPosition;
				pos.y = hit.y - height * scale;
				Avatar.transform.localPosition = pos;
			}
		}
		else
		{
			mPinching = false;
		}
	}

}
