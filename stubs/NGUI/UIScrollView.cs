// Stand-in for NGUI's UIScrollView: the movement axis, press/drag state and ResetPosition, which
// puts the content back where it was when the view woke.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement = Movement.Horizontal;

	bool mPressed;
	bool mDragging;
	Vector3 mStartPos;

	public bool isDragging
	{
		get { return mPressed && mDragging; }
	}

	void Awake()
	{
		mStartPos = transform.localPosition;
	}

	public void Press(bool pressed)
	{
		mPressed = pressed;
		if (!pressed) mDragging = false;
	}

	public void Drag()
	{
		if (mPressed) mDragging = true;
	}

	public void ResetPosition()
	{
		transform.localPosition = mStartPos;
	}
}
