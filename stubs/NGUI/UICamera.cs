// Stand-in for NGUI's UICamera: no raycasting; the start says which object a touch is on and this
// delivers NGUI's messages to it (OnSelect, OnPress, onDragStart, OnDrag).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public delegate void ObjectDelegate(GameObject go);

	public static ObjectDelegate onDragStart;

	static GameObject mSelected;
	static GameObject mPressed;
	static bool mDragStarted;

	/// <summary>A touch going down on (true) or up from (false) go.</summary>
	public static void Press(GameObject go, bool isPressed)
	{
		if (isPressed)
		{
			if (mSelected != go)
			{
				if (mSelected != null) mSelected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
				mSelected = go;
				if (go != null) go.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
			}
			mPressed = go;
			mDragStarted = false;
		}
		else if (mPressed == go)
		{
			mPressed = null;
		}
		if (go != null) go.SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The pressed touch moving by delta over go; its first move starts the drag.</summary>
	public static void Drag(GameObject go, Vector2 delta)
	{
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStart != null) onDragStart(go);
		}
		if (go != null) go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}
}
