// Text entry, touch handler, face controls, background, doors, vmUtils and the editor menus,
// each in a small scene built here; UICamera and FingerGestures messages delivered as on a device.
using System.Reflection;
using DRANEVIK;
using Stubs;
using UnityEngine;
using Xunit;
using static SceneParts;

/// <summary>
/// Builds small scenes with SceneParts (Child makes named children, Set writes private fields) and
/// drives them with Engine frames. Gestures and UICamera presses are delivered as messages, the way
/// they arrive on a device. Each helper first unloads the scene, so objects from other tests do not
/// interfere. The touch tests depend on one fixed camera and screen geometry, so the expected
/// positions can be worked out in screen pixels. The editor-menu test keeps its object inactive, so
/// only the explicitly invoked methods run.
/// </summary>
public class ComponentTests
{
	/// <summary>
	/// Calls a private parameterless instance method by name through reflection. If the name is
	/// wrong, GetMethod returns null and Invoke throws.
	/// </summary>
	static void Menu(object o, string method) { o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null); }

	// ---- text entry ----

	static TextEntry Entry(out UIInput input, out UILabel label)
	{
		Engine.UnloadScene();
		GameObject go = new GameObject("Entry");
		// TextEntry finds this child by the name "Cursor", and the tests look it up the same way.
		Child(go, "Cursor");
		label = Child(go, "Label").AddComponent<UILabel>();
		input = go.AddComponent<UIInput>();
		input.label = label;
		TextEntry entry = go.AddComponent<TextEntry>();
		Set(entry, "TextLabel", label);
		// One frame lets the components run their start-up before the tests begin.
		Engine.RunFrame();
		return entry;
	}

	[Fact]
	public void TextEntryPutsCursorAfterTextAndSubmitsOnDeselect()
	{
		UIInput input; UILabel label;
		TextEntry entry = Entry(out input, out label);
		GameObject cursor = entry.transform.Find("Cursor").gameObject;
		// A fresh entry starts blank with its cursor hidden.
		Assert.False(cursor.activeSelf);
		Assert.True(entry.Blank);

		// A press and release on the entry selects it, as a tap would.
		UICamera.Press(entry.gameObject, true);
		UICamera.Press(entry.gameObject, false);
		Engine.RunFrame();
		input.value = "hello";
		Assert.False(entry.Blank);
		// The cursor sits after the text: five characters at 8 units each, plus 6, gives 46.
		Assert.Equal(5 * 8 + 6, cursor.transform.localPosition.x);
		Engine.RunFrame();
		// The cursor turns on only after the following frame, not at the moment the value is set.
		Assert.True(cursor.activeSelf);

		// Pressing any other object deselects the entry. The cursor then hides and the entered
		// text stays as the submitted value.
		UICamera.Press(new GameObject("Elsewhere"), true);
		Engine.RunFrame();
		Assert.False(cursor.activeSelf);
		Assert.Equal("hello", entry.GetInputText());
	}

	[Fact]
	public void TextEntryBlankAndSubmitAndHidePassword()
	{
		UIInput input; UILabel label;
		TextEntry entry = Entry(out input, out label);
		GameObject cursor = entry.transform.Find("Cursor").gameObject;
		entry.gameObject.AddComponent<HidePassword>().StarOutPassword();
		input.defaultText = "Your name";
		input.value = "abc";
		// The label shows one star per character, while GetInputText still returns the real text.
		Assert.Equal("***", label.text);
		Assert.Equal("abc", entry.GetInputText());

		input.value = "";
		// An empty value shows the default text, counts as blank and keeps the cursor hidden.
		Assert.Equal("Your name", label.text);
		Assert.True(entry.Blank);
		Assert.False(cursor.activeSelf);

		input.value = "xy";
		// Submit also hides the cursor and keeps the text.
		input.Submit();
		Assert.False(cursor.activeSelf);
		Assert.Equal("xy", entry.GetInputText());
	}

	// ---- touch handler (camera at (0,1,-10), 90 degree field of view, 720x1280 screen) ----

	static TouchHandler Touch(out Transform avatar)
	{
		Engine.UnloadScene();
		GameObject cam = new GameObject("Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().fieldOfView = 90f;
		cam.transform.position = new Vector3(0f, 1f, -10f);
		avatar = new GameObject("Avatar").transform;
		avatar.localPosition = new Vector3(1f, 0f, 0f);
		TouchHandler touch = new GameObject("Touch").AddComponent<TouchHandler>();
		// Setup records the avatar's starting pose, and Terminate later restores it.
		Set(touch, "Avatar", avatar);
		touch.Setup();
		touch.AcceptInput(true);
		return touch;
	}

	static void Drag(TouchHandler t, ContinuousGesturePhase phase, float x, float y)
	{
		// Gestures reach TouchHandler only as messages, as from FingerGestures, so the handler's
		// private receivers are exercised unchanged.
		t.SendMessage("OnScreenDrag", new DragGesture { Phase = phase, Position = new Vector2(x, y) });
	}

	static void Twist(TouchHandler t, float degrees, GameObject on = null)
	{
		t.SendMessage("OnScreenTwist", new TwistGesture { DeltaRotation = degrees, StartSelection = on });
	}

	static void Pinch(TouchHandler t, ContinuousGesturePhase phase, float pixels)
	{
		// Fingers over the point 6 units up on the avatar's plane.
		t.SendMessage("OnScreenPinch", new PinchGesture { Phase = phase, Position = new Vector2(360f, 960f), Delta = pixels });
	}

	// Pinch pixels for a scale step of 1 (4 cm at 320 dpi).
	const float ScaleStep = 4f * 320f / 2.54f;

	[Fact]
	public void TouchHandlerDragsTwistsAndPinchesTheAvatar()
	{
		Transform avatar;
		TouchHandler touch = Touch(out avatar);
		Drag(touch, ContinuousGesturePhase.Started, 360f, 640f);
		Drag(touch, ContinuousGesturePhase.Updated, 360f, 640f);
		// An Updated at the Started point leaves x at 1, so the avatar keeps its offset from the
		// finger.
		Assert.Equal(1f, avatar.localPosition.x, 4);	// grabbed, not snapped
		Drag(touch, ContinuousGesturePhase.Updated, 540f, 640f);
		// At distance 10 with a 90 degree field of view, the 1280-pixel screen height spans 20
		// units, which is 64 pixels per unit. The 180-pixel move is 180 / 64 = 2.8125 units.
		Assert.Equal(1f + 2.8125f, avatar.localPosition.x, 4);
		Drag(touch, ContinuousGesturePhase.Ended, 540f, 640f);
		Drag(touch, ContinuousGesturePhase.Updated, 360f, 640f);
		// After Ended, further Updated drags are ignored until a new Started.
		Assert.Equal(3.8125f, avatar.localPosition.x, 4);

		Twist(touch, 57.6f);	// 0.4 turn: 0.5 -> 0.9
		Assert.Equal(216f, avatar.localEulerAngles.y, 2);

		// The Started phase with delta 0 fixes the pinch's starting point; the later Updated
		// deltas are measured from it.
		Pinch(touch, ContinuousGesturePhase.Started, 0f);
		Pinch(touch, ContinuousGesturePhase.Updated, ScaleStep);
		Assert.Equal(2f, avatar.localScale.x, 3);
		// Doubling the scale would lift the avatar's point at height 6 up to 12. The avatar
		// therefore drops to 6 − 2 × 6 = −6, which keeps that point at world height 6.
		Assert.Equal(6f - 2f * 6f, avatar.localPosition.y, 3);	// the fingers' point stays put
	}

	[Fact]
	public void TouchHandlerWrapsClampsAndFiltersGestures()
	{
		Transform avatar;
		TouchHandler touch = Touch(out avatar);
		Twist(touch, 57.6f);
		Twist(touch, 57.6f);	// 0.9 + 0.4 wraps to 0.3
		// The turn value wraps around instead of growing without bound.
		Assert.Equal(72f, avatar.localEulerAngles.y, 2);
		Twist(touch, -57.6f);	// 0.3 - 0.4 wraps to 0.9
		Assert.Equal(216f, avatar.localEulerAngles.y, 2);

		Pinch(touch, ContinuousGesturePhase.Started, 0f);
		Pinch(touch, ContinuousGesturePhase.Updated, 5f * ScaleStep);
		// Five steps would go well past 2, but the scale is clamped there.
		Assert.Equal(2f, avatar.localScale.x, 4);
		Pinch(touch, ContinuousGesturePhase.Updated, -5f * ScaleStep);
		// The lower clamp is 0.2.
		Assert.Equal(0.2f, avatar.localScale.x, 4);
		// The pivot rule still holds at the clamped scale: 6 − 0.2 × 6.
		Assert.Equal(6f - 0.2f * 6f, avatar.localPosition.y, 3);

		// A drag is suppressed while a pinch is on.
		Drag(touch, ContinuousGesturePhase.Started, 360f, 640f);
		Pinch(touch, ContinuousGesturePhase.Started, 0f);
		Drag(touch, ContinuousGesturePhase.Updated, 540f, 640f);
		// x stays at 1 because the pinch that started after the drag blocks the drag's update.
		Assert.Equal(1f, avatar.localPosition.x, 4);

		// Only gestures begun on ignoreSelection, while accepted.
		int touches = 0;
		touch.onTouching += () => touches++;
		GameObject surface = new GameObject("Surface");
		touch.ignoreSelection = surface;
		Twist(touch, 57.6f, new GameObject("Other"));
		// A gesture that began on any object other than ignoreSelection does not count as
		// touching.
		Assert.Equal(0, touches);
		Twist(touch, 57.6f, surface);
		Assert.Equal(1, touches);
		touch.AcceptInput(false);
		Twist(touch, 57.6f, surface);
		// After AcceptInput(false), even a gesture on the surface is ignored.
		Assert.Equal(1, touches);
	}

	[Fact]
	public void TouchHandlerTerminateRestoresThePoseFromSetup()
	{
		Transform avatar;
		TouchHandler touch = Touch(out avatar);
		Twist(touch, 57.6f);
		Pinch(touch, ContinuousGesturePhase.Started, 0f);
		Pinch(touch, ContinuousGesturePhase.Updated, ScaleStep);
		// Terminate puts back the position, scale and facing recorded by Setup, undoing the twist
		// and pinch.
		touch.Terminate();
		Assert.Equal(new Vector3(1f, 0f, 0f), avatar.localPosition);
		Assert.Equal(Vector3.one, avatar.localScale);
		Assert.Equal(new Vector3(0f, 0f, 1f), avatar.localRotation * Vector3.forward);
		Twist(touch, 4f);	// 10 degrees on from the restored turn
		Assert.Equal(350f, avatar.localEulerAngles.y, 3);
	}

	// ---- face controls ----

	[Fact]
	public void FaceControlsPickSpriteSheetFrames()
	{
		Engine.UnloadScene();
		FaceAnimCTRL face = new GameObject("Face").AddComponent<FaceAnimCTRL>();
		string[] controls = { "LeftEye", "LeftEyeBrow", "Mouth", "RightEye", "RightEyeBrow" };
		string[] parts = { "EyeLeft", "EyebrowLeft", "Mouth", "EyeRight", "EyebrowRight" };
		float[] xs = { -0.035f, -0.079f, -0.025f, 0f, 0.015f };
		// Each face control's x offset chooses a sprite-sheet frame. Eyes and mouth write the
		// material's "_FrameOffset" vector; eyebrows write the main texture offset.
		for (int i = 0; i != 5; i++)
		{
			Transform control = new GameObject(controls[i]).transform;
			control.localPosition = new Vector3(xs[i], 0f, 0f);
			Set(face, controls[i] + "_Anim_CTRL", control);
			GameObject part = new GameObject(parts[i]);
			part.AddComponent<Renderer>();
			Set(face, parts[i] + "_Obj", part);
		}
		Engine.RunFrame();
		Assert.Equal(0.375f, face.EyeLeft_Obj.renderer.material.GetVector("_FrameOffset").x);
		Assert.Equal(0.875f, face.EyebrowLeft_Obj.renderer.material.mainTextureOffset.x);
		Assert.Equal(0.25f, face.Mouth_Obj.renderer.material.GetVector("_FrameOffset").x);
		Assert.Equal(0f, face.EyeRight_Obj.renderer.material.GetVector("_FrameOffset").x);
		Assert.Equal(-0.125f, face.EyebrowRight_Obj.renderer.material.mainTextureOffset.x);

		face.Mouth_Anim_CTRL.localPosition = new Vector3(-0.051f, 0f, 0f);
		// With its control set to null, the right eye's offset is no longer written, so the value
		// set by hand stays.
		face.RightEye_Anim_CTRL = null;
		face.EyeRight_Obj.renderer.material.SetVector("_FrameOffset", new Vector4(1f, 0f, 0f, 0f));
		Engine.RunFrame();
		Assert.Equal(0.625f, face.Mouth_Obj.renderer.material.GetVector("_FrameOffset").x);
		Assert.Equal(1f, face.EyeRight_Obj.renderer.material.GetVector("_FrameOffset").x);
		Object.DestroyImmediate(face.gameObject);	// it outlives scene loads
	}

	// ---- background image over a 720x1280 anchor ----

	static BackgroundImage Background(out UITexture display, out UIWidget anchor)
	{
		Engine.UnloadScene();
		anchor = new GameObject("Anchor").AddComponent<UIWidget>();
		anchor.width = 720;
		anchor.height = 1280;
		display = new GameObject("Background").AddComponent<UITexture>();
		BackgroundImage image = display.gameObject.AddComponent<BackgroundImage>();
		image.anchorWidget = anchor;
		Engine.RunFrame();
		return image;
	}

	[Fact]
	public void BackgroundImageCoversItsAnchor()
	{
		UITexture display; UIWidget anchor;
		BackgroundImage image = Background(out display, out anchor);
		// The display is 2 pixels larger than the anchor in each direction.
		Assert.Equal(722, display.width);
		Assert.Equal(1282, display.height);

		Texture2D wide = new Texture2D(1600, 900);
		image.SetUserTexture(wide, 90);
		Assert.Same(wide, display.mainTexture);
		Assert.Equal(1282, display.height);
		// The height fills the anchor and the width follows the image's aspect: 1280 × 1600 / 900
		// ≈ 2275.6, kept as 2275, plus the 2-pixel margin.
		Assert.Equal(2275 + 2, display.width);

		anchor.height = 900;	// fitted again, not stretched to the anchor
		Engine.RunFrame();
		// The image is scaled to cover the anchor: with an anchor height of 900, the height is 900
		// + 2 and the width is 900 × 16 / 9 = 1600, plus 2.
		Assert.Equal(902, display.height);
		Assert.Equal(1600 + 2, display.width);
	}

	[Fact]
	public void BackgroundImageFitsPresetsAndCameraFeeds()
	{
		UITexture display; UIWidget anchor;
		BackgroundImage image = Background(out display, out anchor);
		image.SetDranevikTexture(new Texture2D(400, 1600), 400, 1600, false);
		Assert.Equal(722, display.width);
		// A 400 × 1600 preset fills the 720 width, so its height is 720 × 4 = 2880, plus the
		// margin.
		Assert.Equal(2880 + 2, display.height);
		image.SetDranevikTexture(new Texture2D(400, 1600), 400, 1600, true);
		// With the last argument true, the preset's height is kept at the anchor's 1282 instead.
		Assert.Equal(1282, display.height);

		// Landscape feeds turn and flip: the sides swap.
		Rect uv = new Rect(0f, 0f, 0.5f, 1f);
		image.SetCameraTexture(new Texture2D(500, 400), uv);
		Assert.Equal(new Vector3(-1f, -1f, 1f), display.transform.localScale);
		Assert.Equal(90f, display.transform.localEulerAngles.z, 3);
		// The turned 500 × 400 feed stands 400 wide and 500 high on screen. The cover scale is
		// max(720/400, 1280/500) = 2.56, giving 1280 × 1024 in the widget's own axes. Camera feeds
		// get no 2-pixel margin.
		Assert.Equal(1280, display.width);
		Assert.Equal(1024, display.height);
		image.SetCameraTexture(new Texture2D(800, 400), uv);
		Assert.Equal(uv, display.uvRect);
		Assert.Equal(720, display.height);
		// For 800 × 400, the scale is max(720/400, 1280/800) = 1.8, giving 720 and 1440. The uv
		// rectangle passed in is kept.
		Assert.Equal(1440, display.width);

		image.SetCameraTexture(new Texture2D(600, 800), uv);
		Assert.Equal(Vector3.one, display.transform.localScale);
		Assert.Equal(1280, display.height);
		// A portrait feed is neither turned nor flipped: max(720/600, 1280/800) = 1.6, giving 960
		// × 1280.
		Assert.Equal(960, display.width);
		image.SetCameraTexture(new Texture2D(200, 800), uv);
		Assert.Equal(720, display.width);
		Assert.Equal(2880, display.height);

		image.SetUserTexture(new Texture2D(720, 1280), 0);
		// A user texture resets the uv rectangle to the full image.
		Assert.Equal(new Rect(0f, 0f, 1f, 1f), display.uvRect);
	}

	// ---- doors, vmUtils and the editor menus ----

	[Fact]
	public void DoorsAndVmUtils()
	{
		Engine.UnloadScene();
		Doors first = new GameObject("Doors1").AddComponent<Doors>();
		Doors second = new GameObject("Doors2").AddComponent<Doors>();
		// The Doors made last becomes Doors.Instance.
		Assert.Same(second, Doors.Instance);
		Engine.UnloadScene();
		// Both Doors survive a scene unload, so they are destroyed by hand.
		Assert.True(first && second);
		Object.DestroyImmediate(first.gameObject);
		Object.DestroyImmediate(second.gameObject);

		GameObject root = new GameObject("Root");
		root.AddComponent<UIWidget>();
		GameObject middle = Child(root, "Middle");
		UIWidget near = middle.AddComponent<UIWidget>();
		GameObject leaf = Child(middle, "Leaf");
		// The search starts from the leaf's parents and returns the nearest match, so Middle's
		// widget wins over Root's.
		Assert.Same(near, vmUtils.FindInParents<UIWidget>(leaf));
		Assert.Null(vmUtils.FindInParents<UILabel>(leaf));
		Assert.Null(vmUtils.FindInParents<UIWidget>(null));

		Engine.RunFrame(1f / 60f);
		float value = 0f;
		vmUtils.TendToValue(ref value, 30f, 2f);
		// With a frame of 1/60 and a rate of 2, the value moves 2/60 of the gap to 30: 30 × 2 / 60
		// = 1.
		Assert.Equal(1f, value, 4);
		Vector3 v = Vector3.zero;
		vmUtils.TendToVector(ref v, new Vector3(30f, -60f, 3f), 2f);
		// The vector form applies the same rule to each component: (30, −60, 3) / 30 = (1, −2,
		// 0.1).
		Assert.True((v - new Vector3(1f, -2f, 0.1f)).magnitude < 1e-4f);
		Engine.RunFrame(0.01f);
		Assert.Equal(0.01f, vmUtils.TimeDelta(), 5);
		Engine.RunFrame(0.1f);
		// A long frame of 0.1 comes back capped at about 1/60.
		Assert.Equal(0.016666f, vmUtils.TimeDelta(), 5);
	}

	[Fact]
	public void EditorMenusEditTheirComponents()
	{
		// Edit mode: nothing awake.
		Engine.UnloadScene();
		GameObject go = new GameObject("Edited");
		// Inactive, so none of the added components wake; only the menu methods called below run.
		go.SetActive(false);

		Mesh mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, triangles = new[] { 0, 1, 2 } };
		go.AddComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
		go.AddComponent<recalcnormies>().RecalculateNormals();
		// The triangle (0, up, right) winds so that its normal points along −z.
		Assert.Equal(new Vector3(0f, 0f, -1f), mesh.normals[2]);

		SoundClipSelection clip = go.AddComponent<SoundClipSelection>();
		clip.customAnimation = new[] {
			new DranevikMouthAnimator.AnimSegment { duration = 1f },
			new DranevikMouthAnimator.AnimSegment { duration = 0.5f, endsOn = 3f },
			new DranevikMouthAnimator.AnimSegment { duration = 2f } };
		clip.SetStartsOn();
		// SetStartsOn sums the earlier durations: 1 + 0.5 = 1.5.
		Assert.Equal(1.5f, clip.customAnimation[2].startsOn);
		clip.SetDuration();
		// SetDuration takes each segment's endsOn minus its startsOn: 3 − 1 = 2. The later starts
		// then shift to 1 + 2 = 3.
		Assert.Equal(2f, clip.customAnimation[1].duration);
		Assert.Equal(3f, clip.customAnimation[2].startsOn);
		DranevikMouthAnimator.AnimSegment last = clip.customAnimation[2];
		clip.insertWhere = 1;
		clip.Insert();
		Assert.Equal(4, clip.customAnimation.Length);
		// Insert at 1 adds a segment and moves the existing ones along, keeping the same object
		// references.
		Assert.Same(last, clip.customAnimation[3]);

		AnimationProvider provider = go.AddComponent<AnimationProvider>();
		AnimationProvider.VideoAnimation a = new AnimationProvider.VideoAnimation { name = "a" };
		AnimationProvider.VideoAnimation b = new AnimationProvider.VideoAnimation { name = "b" };
		provider.defaultAnimations = new[] { a, b };
		provider.setLocations();
		provider.moveshit();
		// With the positions from setLocations untouched, moveshit keeps the order.
		Assert.Equal(new[] { a, b }, provider.defaultAnimations);
		a.newPosition = 1;
		b.newPosition = 0;
		provider.moveshit();
		// moveshit reorders the array by each entry's newPosition.
		Assert.Equal(new[] { b, a }, provider.defaultAnimations);

		CustomButton button = go.AddComponent<CustomButton>();
		string called = "";
		button.Data = "d";
		button.CallBack = (obj, data) => called += "press:" + data + " ";
		button.PressReleasedCallBack = (obj, data) => called += "release:" + data + " ";
		Menu(button, "CallCallback");
		button.CallReleasedCallback();
		button.IsEnabled = false;
		Menu(button, "CallCallback");
		button.CallReleasedCallback();
		// Once IsEnabled is false, neither the press callback nor the release callback fires.
		Assert.Equal("press:d release:d ", called);
	}
}
