// Stand-in for NGUI's UIScrollView: the movement axis; presses and drags do not scroll it; ResetPosition
// puts the content back where it was when the view woke.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
	}

	public Movement movement = Movement.Horizontal;

	Vector3 mStartPos;

	void Awake()
	{
		mStartPos = transform.localPosition;
	}

	public void Press(bool pressed)
	{
	}

	public void Drag()
	{
	}

	public void ResetPosition()
	{
		transform.localPosition = mStartPos;
	}
}
