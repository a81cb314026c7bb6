// The app's scene, built in code as the Unity editor would have saved it: objects, components, the
// serialized fields (private [SerializeField] ones by reflection), the NGUI events a scene wires and
// blank placeholder art; the data files come from the output folder's Resources/.
using System;
using System.IO;
using System.Reflection;
using DRANEVIK;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Build is the only entry point: it calls Managers, then assembles the avatar, the App tree
	/// with its screens, and Messaging. Each sits under an inactive root that is switched on only
	/// after every reference it needs has been set.
	/// </summary>
	public static class Scene
	{
		/// <summary>
		/// SetLayer stamps OnLayer on the whole App tree at the end of Build, and both names go to
		/// VideoApp. Show treats any object on OffLayer as hidden, so the two must name different
		/// layers.
		/// </summary>
		public const string OnLayer = "UI", OffLayer = "Ignore Raycast";
		/// <summary>
		/// Order matters: index i becomes each animation's newPosition, and AnimationScreenParts
		/// builds its scroll buttons in this order from defaultAnimations[i]. Provider also builds
		/// the base controllers from the entry at index 1.
		/// </summary>
		public static readonly string[] Animations = { "Talk_Basic", "Talk_Selfie", "Talk_Party", "Talk_Angry" };
		/// <summary>
		/// Each name yields a share button with sprite "&lt;name&gt;-btn" and two labels keyed
		/// "k&lt;name&gt;" and "k&lt;name&gt;Info", stored in ShareScreen.shareButtons in this
		/// order.
		/// </summary>
		public static readonly string[] ShareTargets = { "AnyShare", "EveryPlay", "Youtube", "Instagram", "Email", "GooglePlus", "Facebook", "FacebookMessenger", "Save" };
		/// <summary>
		/// Paired by index with the three-entry sizes table in BackgroundScreenParts, so the two
		/// must keep the same length.
		/// </summary>
		public static readonly string[] Backgrounds = { "Beach", "City", "Space" };

		/// <summary>The shipped data files: Resources/ beside the program.</summary>
		static readonly string ResourcesDir = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Builds the scene under inactive roots, then wakes it as a scene load does.</summary>
		public static void Build()
		{
			// Managers goes first so the kept UIManager and loading indicator are reset before any
			// new object is built or woken.
			Managers();
			// This root stays inactive for good, so the rigs and the party-hat prop built under it
			// never wake; they serve only as the objects handed to ModelLoader and
			// AnimationProvider.
			GameObject prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);

			GameObject cam = new GameObject("Camera", typeof(Camera));
			// Tagged so lookups of the main camera find it; Show prints its position.
			cam.tag = "MainCamera";
			cam.transform.localPosition = new Vector3(0f, 1f, -4f);
			GameObject anchor = new GameObject("SelfieAnchor", typeof(CameraAnchor));
			anchor.transform.localPosition = new Vector3(0f, 1.5f, -1f);

			// The provider is filled while Avatar is inactive and wakes only when Avatar is
			// switched on near the end of Build.
			GameObject avatar = Inactive("Avatar");
			AnimationProvider provider = avatar.AddComponent<AnimationProvider>();
			Provider(provider, prefabs.transform);

			// App stays inactive until every VideoApp and screen field below is set, so nothing
			// under it wakes holding empty references.
			GameObject app = Inactive("App");
			VideoApp video = app.AddComponent<VideoApp>();
			video.mPanel = app.AddComponent<UIPanel>();
			// Read from Resources/ at build time; a missing Localization.csv throws here and stops
			// the build.
			video.localisation = new TextAsset(File.ReadAllBytes(Path.Combine(ResourcesDir, "Localization.csv")));
			video.onLayer = OnLayer;
			video.offLayer = OffLayer;
			video.animationProvider = provider;

			GameObject backdrop = Node("Backdrop", app, typeof(UIWidget));
			// Sized to the screen once, at build time; nothing here resizes it later.
			Size(backdrop.GetComponent<UIWidget>(), Screen.width, Screen.height);
			GameObject image = Node("Image", backdrop, typeof(UITexture), typeof(BackgroundImage));
			image.GetComponent<BackgroundImage>().anchorWidget = backdrop.GetComponent<UIWidget>();

			// The header, Go and Share sit under the icon row's object, which a preview hides.
			GameObject icons = Node("Icons", app);
			UILabel header = Node("Header", icons, typeof(UILabel)).GetComponent<UILabel>();
			SelectionIterator iterator = icons.AddComponent<SelectionIterator>();
			iterator.header = header;
			iterator.adUnitId = "banner";
			// Icons are made in the same order as video.subScreens: Dranevik, Record, Animation,
			// Background.
			string[] screens = { "Dranevik", "Record", "Animation", "Background" };
			iterator.icons = new CustomButton[screens.Length];
			for (int i = 0; i < screens.Length; i++)
				iterator.icons[i] = Button(icons, screens[i], "Icon-" + screens[i]);
			video.selectionIterator = iterator;

			video.goButton = Button(icons, "Go", "Go-btn_normal").GetComponent<UISprite>();
			CustomButton share = Button(icons, "Share", "Share-btn_normal");
			// The Share button swaps to this sprite while held; its sprite and its Glow child are
			// passed on to RecordScreenParts.
			share.onHoldSpriteName = "Share-btn_pressed";
			video.shareButton = share.GetComponent<UISprite>();
			GameObject glow = Sprite(share.gameObject, "Glow", "Share-glow");

			// The last argument is hasAdBanner, and only the Dranevik and Background screens ask
			// for the banner. Each screen's parts are built after Panel has given it its VideoApp
			// and header key.
			DranevikScreen dranevik = Panel<DranevikScreen>(app, video, "DranevikScreen", "kDranevikHeader", true);
			DranevikScreenParts(dranevik, avatar, prefabs.transform);
			RecordScreen record = Panel<RecordScreen>(app, video, "RecordScreen", "kRecordHeader", false);
			RecordScreenParts(record, provider, video, share.GetComponent<UISprite>(), glow);
			AnimationScreen animation = Panel<AnimationScreen>(app, video, "AnimationScreen", "kAnimationHeader", false);
			AnimationScreenParts(animation, provider);
			BackgroundScreen background = Panel<BackgroundScreen>(app, video, "BackgroundScreen", "kBackgroundHeader", true);
			BackgroundScreenParts(background, image.GetComponent<BackgroundImage>());
			ShareScreen shareScreen = Panel<ShareScreen>(app, video, "ShareScreen", "kShareHeader", false);
			ShareScreenParts(shareScreen);
			// The share screen is kept out of subScreens and held in its own field.
			video.subScreens = new SubScreen[] { dranevik, record, animation, background };
			video.shareScreen = shareScreen;
			video.recordScreen = record;
			// Must follow RecordScreenParts, which creates the spinner copied here.
			video.recordScreenSpinner = record.recordSpinner;
			// SetLayer walks only the children that exist now, so this comes after every screen is
			// built. An object added under App later keeps its default layer.
			SetLayer(app.transform, LayerMask.NameToLayer(OnLayer));

			GameObject messagingObj = Inactive("Messaging");
			Messaging messaging = messagingObj.AddComponent<Messaging>();
			messaging.recordScreen = record;
			messaging.backgroundScreen = background;

			// Activation order is wake order, because switching an object on wakes its tree at
			// once. The provider is therefore awake before the screens that use it, and both
			// before Messaging.
			avatar.SetActive(true);
			app.SetActive(true);
			messagingObj.SetActive(true);
		}

		/// <summary>
		/// The singletons are kept across rebuilds: taken through Instance, and their pop-ups and
		/// states cleared; the loading indicator too.
		/// </summary>
		static void Managers()
		{
			UIManager ui = SingletonComponent<UIManager>.Instance;
			// Clears every child of the UIManager, such as pop-ups left from a previous build.
			// DestroyImmediate removes them now rather than at the end of the frame, so they are
			// gone before the new scene is built.
			foreach (Transform t in ui.transform) UnityEngine.Object.DestroyImmediate(t.gameObject);
			ui.currentlyPressedButton = null;
			ui.PopUpActive = false;
			ui.panelWidth = Screen.width;
			ui.panelHeight = Screen.height;

			// GameObject.Find sees only active objects, so an indicator that exists but is
			// inactive is not reused and a fresh one is made.
			LoadingIndicator indicator = GameObject.Find("LoadingIndicator") ? LoadingIndicator.Instance : null;
			// Also rebuilds when a kept indicator has lost its BusySprite, for example because its
			// spinner child was destroyed; that indicator then gets a new Spinner child.
			if (indicator == null || indicator.BusySprite == null)
			{
				GameObject li = indicator == null ? Inactive("LoadingIndicator") : indicator.gameObject;
				UISprite spinner = Sprite(li, "Spinner", "Loading-spinner").GetComponent<UISprite>();
				// Starts fully transparent, so nothing of the spinner shows right after a rebuild.
				spinner.alpha = 0f;
				indicator = indicator ?? li.AddComponent<LoadingIndicator>();
				indicator.BusySprite = spinner;
				indicator.BusySpinner = spinner.transform;
				// Activated only after BusySprite and BusySpinner are set, so a new
				// LoadingIndicator wakes with both in place.
				li.SetActive(true);
			}
			ui.Busy = false;
		}

		static void DranevikScreenParts(DranevikScreen screen, GameObject avatar, Transform prefabs)
		{
			GameObject go = screen.gameObject;
			DranevikSelector selector = go.AddComponent<DranevikSelector>();
			ModelLoader loader = go.AddComponent<ModelLoader>();
			// The chains are traced in Rig: the girl's {0, 2, ...} goes from Body into child 0,
			// then child 2, and so on down to the Hand. The boy rig differs only in its first
			// step, child 2.
			loader.girlRig = Rig("GirlRig", prefabs, new[] { 0, 2, 0, 0, 0, 0, 0, 0, 1, 0 });
			loader.boyRig = Rig("BoyRig", prefabs, new[] { 2, 2, 0, 0, 0, 0, 0, 0, 1, 0 });
			selector.modelLoader = loader;
			selector.rootObject = avatar;
			screen.dranevikSelector = selector;

			IOSCastMenu menu = go.AddComponent<IOSCastMenu>();
			// Directory.GetFiles gives no set order, so the files are sorted ordinally to keep
			// IOSCast[i] and IOSCastButtons[i] on the same file in a stable order. A missing Cast
			// folder throws; an empty one leaves both arrays empty.
			string[] files = Directory.GetFiles(Path.Combine(ResourcesDir, "Cast"));
			Array.Sort(files, StringComparer.Ordinal);
			GameObject list = Node("Cast", go, typeof(UIScrollView));
			menu.IOSCast = new TextAsset[files.Length];
			menu.IOSCastButtons = new GameObject[files.Length];
			for (int i = 0; i < files.Length; i++)
			{
				// The file name without its extension names the TextAsset and the button. Passed
				// as a string, it also makes ScrollButton give the button a blank 128×128 icon of
				// that name.
				string name = Path.GetFileNameWithoutExtension(files[i]);
				menu.IOSCast[i] = new TextAsset(File.ReadAllBytes(files[i]));
				menu.IOSCast[i].name = name;
				menu.IOSCastButtons[i] = ScrollButton(list, name, name);
			}
			menu.dranevikSelector = selector;
			menu.modelLoader = loader;
			menu.rootObject = avatar;
		}

		/// <summary>A blank rig: child 0 the body, whose bone chain (child indices) ends in the hand the props go in; child 1 the face.</summary>
		static GameObject Rig(string name, Transform prefabs, int[] chain)
		{
			GameObject rig = Node(name, prefabs.gameObject);
			Transform bone = Node("Body", rig).transform;
			Node("Face", rig);
			// Each depth adds chain[depth] + 1 children to the current bone and moves into the
			// last of them; the earlier ones only pad the index. Example: {0, 2} adds Bone0_0
			// under Body and enters it, then adds Bone1_0 to Bone1_2 and enters Bone1_2, which
			// becomes Hand.
			for (int depth = 0; depth < chain.Length; depth++)
			{
				for (int i = 0; i <= chain[depth]; i++) Node("Bone" + depth + "_" + i, bone.gameObject);
				bone = bone.GetChild(chain[depth]);
			}
			bone.name = "Hand";
			return rig;
		}

		static void RecordScreenParts(RecordScreen screen, AnimationProvider provider, VideoApp video, UISprite share, GameObject glow)
		{
			GameObject go = screen.gameObject;
			screen.animationProvider = provider;
			screen.selectedColour = Color.cyan;
			GameObject pitch = Node("Pitch", go);
			screen.pitchSlider = pitch.AddComponent<UISlider>();
			// Set before PitchChanged is attached, so building the slider never calls it; 0.5 puts
			// the slider at mid-range.
			screen.pitchSlider.value = 0.5f;
			EventDelegate.Add(screen.pitchSlider.onChange, screen.PitchChanged);
			UILabel pitchLabel = Label(pitch, "Label", "kPitch");

			screen.dranevikNormalSprite = "Library-btn_normal";
			screen.dranevikPressedSprite = "Library-btn_pressed";
			screen.recordNormalSprite = "Mic-btn_normal";
			screen.recordPressedSprite = "Mic-btn_pressed";
			screen.userNormalSprite = "User-btn_normal";
			screen.userPressedSprite = "User-btn_pressed";
			// dranevikButton and recordButton hold the Icon sprite drawn on a Round-btn button,
			// not the button itself, so swapping their sprites leaves the round background alone.
			screen.dranevikButton = Sprite(Button(go, "Library", "Round-btn").gameObject, "Icon", screen.dranevikNormalSprite).GetComponent<UISprite>();
			screen.recordButton = Sprite(Button(go, "Mic", "Round-btn").gameObject, "Icon", screen.recordNormalSprite).GetComponent<UISprite>();
			// recordButton is the icon, so its parent is reached to give the Mic button a red hold
			// colour in place of Button's grey.
			screen.recordButton.transform.parent.GetComponent<CustomButton>().onHoldColour = new Color(1f, 0f, 0f);
			screen.userButton = Button(go, "User", screen.userNormalSprite).GetComponent<UISprite>();
			screen.recordSpinner = Sprite(go, "Spinner", "Record-spinner").GetComponent<UISprite>();
			// Empty and inactive until recording; Show prints the fill only while it is below 1.
			screen.recordSpinner.fillAmount = 0f;
			screen.recordSpinner.gameObject.SetActive(false);
			screen.recordInfo = Label(go, "RecordInfo", "kHoldToRecord").gameObject;
			// Replaces the empty array Panel set; both labels hold localisation keys rather than
			// text.
			screen.localiseMe = new UILabel[] { pitchLabel, screen.recordInfo.GetComponent<UILabel>() };

			GameObject library = Node("LibraryPanel", go);
			screen.dranevikLibraryPanel = library;
			screen.prevButton = Button(library, "Prev", "Arrow-left");
			screen.nextButton = Button(library, "Next", "Arrow-right");
			GameObject clips = Node("Clips", library);
			// Three back-to-back segments, 0–0.5 s, 0.5–0.8 s and 0.8–1.5 s, ending exactly at the
			// 1.5 s length of the Laugh clip.
			DranevikMouthAnimator.AnimSegment[] laugh = { Segment(0f, 0.5f), Segment(0.5f, 0.3f), Segment(0.8f, 0.7f) };
			screen.dranevikSelections = new[] {
				Clip(clips, screen, "Greeting", 2f, null), Clip(clips, screen, "Laugh", 1.5f, laugh), Clip(clips, screen, "Birthday", 3f, null) };
			// Only the first library clip, Greeting, starts visible.
			for (int i = 1; i < screen.dranevikSelections.Length; i++) screen.dranevikSelections[i].gameObject.SetActive(false);
			// With zero seconds these two get no audio, no filename and a blank label, and both
			// start hidden.
			screen.recordedSelection = Clip(go, screen, "Recorded", 0f, null);
			screen.loadedSelection = Clip(go, screen, "Loaded", 0f, null);
			screen.recordedSelection.gameObject.SetActive(false);
			screen.loadedSelection.gameObject.SetActive(false);
			screen.filenameDisplay = Label(go, "FileName", "");

			screen.shareButton = share;
			screen.shareButtonGlow = glow;
			screen.shareButtonMessengerSpriteName = "Messenger-btn_normal";
			screen.shareButtonMessengerSpritePressedName = "Messenger-btn_pressed";
		}

		static SoundClipSelection Clip(GameObject parent, RecordScreen screen, string name, float seconds, DranevikMouthAnimator.AnimSegment[] anim)
		{
			GameObject go = Node(name, parent);
			SoundClipSelection selection = go.AddComponent<SoundClipSelection>();
			selection.recordScreen = screen;
			selection.customAnimation = anim;
			if (seconds > 0f)
			{
				// Mono at 8000 samples per second, so the sample count is seconds × 8000; for
				// example, 1.5 s gives 12000. _clip is a non-public field set through Set, so its
				// name must match the field exactly.
				Set(selection, "_clip", AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false));
				selection.filename = name + ".wav";
			}
			Label(go, "Label", seconds > 0f ? name : "");
			return selection;
		}

		static DranevikMouthAnimator.AnimSegment Segment(float start, float duration)
		{
			DranevikMouthAnimator.AnimSegment s = new DranevikMouthAnimator.AnimSegment();
			s.startsOn = start;
			s.duration = duration;
			return s;
		}

		/// <summary>Controllers with the states the overrides name, clips and icons per animation, a prop with particles.</summary>
		static void Provider(AnimationProvider provider, Transform prefabs)
		{
			// The prop lives under the inactive Prefabs root. Its Confetti child carries the
			// particle system, whose parent name Show prints as the prop.
			GameObject prop = Node("PartyHat", prefabs.gameObject);
			Node("Confetti", prop).AddComponent<ParticleSystem>();

			provider.defaultAnimations = new AnimationProvider.VideoAnimation[Animations.Length];
			for (int i = 0; i < Animations.Length; i++)
			{
				string n = Animations[i];
				AnimationProvider.VideoAnimation a = new AnimationProvider.VideoAnimation();
				a.name = n;
				a.maleClip = new AnimationClip(n + "_Male", 3f);
				a.femaleClip = new AnimationClip(n + "_Female", 3f);
				a.maleIdleClip = new AnimationClip("Idle_Male", 2f);
				a.femaleIdleClip = new AnimationClip("Idle_Female", 2f);
				a.faceClip = new AnimationClip(n + "_Face", 3f);
				a.femaleFaceClip = new AnimationClip(n + "_FemaleFace", 3f);
				a.faceIdleClip = new AnimationClip("Idle_Face", 2f);
				// Only Talk_Angry uses the angry mouth; all others are happy.
				a.mouthAnimation = n == "Talk_Angry" ? MouthAnimation.eAngry : MouthAnimation.eHappy;
				// Two separate textures with the same name; the Animation screen's buttons show
				// the female one.
				a.maleIcon = Texture(n, 128, 128);
				a.femaleIcon = Texture(n, 128, 128);
				a.newPosition = i;
				if (n == "Talk_Party")
				{
					a.propPrefab = prop;
					a.particleSystemDelay = 0.5f;
					a.particleSystemDuration = 2f;
				}
				provider.defaultAnimations[i] = a;
			}

			// AnimationProvider takes the base controllers to be playing animation 1, so they are made of its
			// clips, under the names its overrides key on.
			AnimationProvider.VideoAnimation first = provider.defaultAnimations[1];
			// Renaming changes the clips shared with defaultAnimations[1], so that entry's clips
			// carry these names too; for example, Talk_Selfie_Male becomes Talk_Basic. Other
			// entries keep their own names, since every entry got new clip objects.
			foreach (AnimationClip idle in new[] { first.maleIdleClip, first.femaleIdleClip, first.faceIdleClip }) idle.name = "Idle_CloseUp";
			foreach (AnimationClip talk in new[] { first.maleClip, first.femaleClip, first.faceClip, first.femaleFaceClip }) talk.name = "Talk_Basic";
			// Face controllers add the three expression flags to the body's two; Show.Avatar
			// queries all five names on both animators.
			string[] body = { "IsListening", "IsActive" }, face = { "IsListening", "IsActive", "eHappy", "eAngry", "eSad" };
			provider.baseMaleController = Controller("Male", first.maleIdleClip, first.maleClip, body);
			provider.baseFemaleController = Controller("Female", first.femaleIdleClip, first.femaleClip, body);
			// The male face and the shared face controller are built from the same two clips.
			provider.baseMaleFaceController = Controller("MaleFace", first.faceIdleClip, first.faceClip, face);
			provider.baseFaceController = Controller("Face", first.faceIdleClip, first.faceClip, face);
		}

		static RuntimeAnimatorController Controller(string name, AnimationClip idle, AnimationClip talk, string[] parameters)
		{
			return new RuntimeAnimatorController(name, new[] { idle, talk }, parameters);
		}

		static void AnimationScreenParts(AnimationScreen screen, AnimationProvider provider)
		{
			GameObject go = screen.gameObject;
			screen.animationProvider = provider;
			screen.scrollPanel = Node("ScrollPanel", go, typeof(UIPanel)).GetComponent<UIPanel>();
			screen.scrollView = Node("Anims", screen.scrollPanel.gameObject, typeof(UIScrollView)).GetComponent<UIScrollView>();
			for (int i = 0; i < Animations.Length; i++)
				ScrollButton(screen.scrollView.gameObject, Animations[i], provider.defaultAnimations[i].femaleIcon);
			screen.selectedColour = Color.cyan;
			screen.resetButton = Button(go, "Reset", "Reset-btn");
			// The BoxCollider gives the drag surface something for touches to hit; the surface is
			// sized to the screen's width by 900.
			screen.dragSurface = Node("DragSurface", go, typeof(UIWidget), typeof(BoxCollider));
			Size(screen.dragSurface.GetComponent<UIWidget>(), Screen.width, 900);
			screen.dragSensitivity = new Vector2(0.005f, 0.005f);
			screen.twistSensitivity = 1f;
			screen.pinchSensitivity = 0.005f;
			// Zoom is bounded to 0.5–2 and the pan to −1…1 on each axis.
			screen.minZoom = 0.5f;
			screen.maxZoom = 2f;
			screen.minX = -1f;
			screen.maxX = 1f;
			screen.minY = -1f;
			screen.maxY = 1f;
		}

		static void BackgroundScreenParts(BackgroundScreen screen, BackgroundImage image)
		{
			GameObject go = screen.gameObject;
			screen.scrollView = Node("Presets", go, typeof(UIScrollView)).GetComponent<UIScrollView>();
			// Landscape, portrait and square sizes for Beach, City and Space in that order; for
			// example, City is 720 wide by 1280 tall.
			int[][] sizes = { new[] { 1280, 720 }, new[] { 720, 1280 }, new[] { 1024, 1024 } };
			for (int i = 0; i < Backgrounds.Length; i++)
				ScrollButton(screen.scrollView.gameObject, Backgrounds[i], Texture(Backgrounds[i], sizes[i][0], sizes[i][1]));
			screen.backgroundImage = image;
			screen.userImageButton = Button(go, "UserImage", "Album-btn");
			screen.selectedColour = Color.cyan;
		}

		static void ShareScreenParts(ShareScreen screen)
		{
			GameObject go = screen.gameObject;
			screen.shareButtons = new GameObject[ShareTargets.Length];
			for (int i = 0; i < ShareTargets.Length; i++)
			{
				GameObject b = Button(go, ShareTargets[i], ShareTargets[i] + "-btn").gameObject;
				Label(b, "Header", "k" + ShareTargets[i]);
				Label(b, "Info", "k" + ShareTargets[i] + "Info");
				screen.shareButtons[i] = b;
			}
			GameObject name = Node("Name", go);
			UILabel label = Label(name, "Label", "");
			Sprite(name, "Cursor", "Cursor");
			// One label serves three owners: the UIInput, TextEntry's non-public TextLabel field
			// (set by reflection) and nameLabel. Cursor is a sibling sprite under Name.
			screen.nameField = name.AddComponent<UIInput>();
			screen.nameField.label = label;
			Set(name.AddComponent<TextEntry>(), "TextLabel", label);
			screen.nameLabel = label;
			screen.deleteTextButton = Button(go, "DeleteText", "Delete-btn");
			screen.backButton = Button(go, "Back", "Back-btn").gameObject;
		}

		// ---- Small builders ----

		static T Panel<T>(GameObject app, VideoApp video, string name, string headerKey, bool banner) where T : SubScreen
		{
			GameObject go = Node(name, app, typeof(UIPanel));
			T screen = go.AddComponent<T>();
			screen.videoApp = video;
			screen.headerStringKey = headerKey;
			screen.hasAdBanner = banner;
			// An empty array rather than null, so screens with nothing to localise can still
			// iterate it.
			screen.localiseMe = new UILabel[0];
			return screen;
		}

		static GameObject Inactive(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static GameObject Node(string name, GameObject parent, params Type[] components)
		{
			GameObject go = new GameObject(name);
			// Passing false keeps the new object's local position, rotation and scale, so it sits
			// at its parent's origin instead of keeping a world position.
			go.transform.SetParent(parent.transform, false);
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		static GameObject Sprite(GameObject parent, string name, string sprite)
		{
			GameObject go = Node(name, parent, typeof(UISprite));
			go.GetComponent<UISprite>().spriteName = sprite;
			return go;
		}

		static UILabel Label(GameObject parent, string name, string text)
		{
			UILabel label = Node(name, parent, typeof(UILabel)).GetComponent<UILabel>();
			label.text = text;
			return label;
		}

		static CustomButton Button(GameObject parent, string name, string sprite)
		{
			CustomButton button = Sprite(parent, name, sprite).AddComponent<CustomButton>();
			button.sprite = button.GetComponent<UISprite>();
			// Color.grey is (0.5, 0.5, 0.5), which Show prints as "grey".
			button.onHoldColour = Color.grey;
			return button;
		}

		/// <summary>A scroll-view button whose child 0 is an icon texture (its name is the button's data).</summary>
		static GameObject ScrollButton(GameObject parent, string name, object icon)
		{
			GameObject go = Sprite(parent, name, "Item-bg");
			go.AddComponent<CustomScrollButton>();
			// A Texture is used as it is, and a string makes a blank 128×128 texture of that name.
			// Any other type fails the string cast.
			Node("Icon", go, typeof(UITexture)).GetComponent<UITexture>().mainTexture = icon as Texture ?? Texture((string)icon, 128, 128);
			return go;
		}

		static Texture2D Texture(string name, int width, int height)
		{
			Texture2D tex = new Texture2D(width, height);
			tex.name = name;
			return tex;
		}

		static void Size(UIWidget w, int width, int height)
		{
			w.width = width;
			w.height = height;
		}

		static void SetLayer(Transform t, int layer)
		{
			t.gameObject.layer = layer;
			// Enumerating a Transform includes inactive children, so hidden screens get the layer
			// too.
			foreach (Transform child in t) SetLayer(child, layer);
		}

		/// <summary>A private [SerializeField] field, as the editor sets it.</summary>
		static void Set(object target, string field, object value)
		{
			// Public is included, so public fields work as well. A misspelt name makes GetField
			// return null and the call throw.
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}
	}
}
