// Stand-in for FingerGestures: the gesture records its recognizers send (OnScreenDrag, OnScreenTwist,
// OnScreenPinch...); the start fills them from its gesture command. Nothing is recognised here.
using UnityEngine;

public enum ContinuousGesturePhase
{
	None,
	Started,
	Updated,
	Ended,
}

public class ContinuousGesture
{
	public ContinuousGesturePhase Phase { get; set; }
	/// <summary>Screen position of the finger(s), in pixels.</summary>
	public Vector2 Position { get; set; }
	/// <summary>The object under the finger when the gesture began.</summary>
	public GameObject StartSelection { get; set; }
}

public class DragGesture : ContinuousGesture
{
	/// <summary>Pixels moved since the last update.</summary>
	public Vector2 DeltaMove { get; set; }
}

public class TwistGesture : ContinuousGesture
{
	/// <summary>Degrees turned since the last update.</summary>
	public float DeltaRotation { get; set; }
}

public class PinchGesture : ContinuousGesture
{
	/// <summary>Change of the fingers' gap since the last update, in pixels.</summary>
	public float Delta { get; set; }
}

public static class FingerGesturesExtensions
{
	/// <summary>Pixels to centimetres at Screen.dpi.</summary>
	public static float Centimeters(this float pixels)
	{
		return pixels / Screen.dpi * 2.54f;
	}
}
