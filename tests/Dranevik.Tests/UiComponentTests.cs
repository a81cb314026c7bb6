// Pop-ups, buttons, loading indicator, help tips and side menu, each in a small scene
// built here and driven frame by frame as NGUI's UICamera would (OnPress, OnDragOut, keys).
// The UI singletons are kept across tests, as a scene change keeps them.
using System.Collections.Generic;
using DRANEVIK;
using Stubs;
using UnityEngine;
using Xunit;
using static SceneParts;

/// <summary>
/// Drives NGUI-style components (pop-ups, buttons, the loading indicator, help tips and side menus)
/// by sending the messages UICamera would send and by running Engine frames and key presses. The
/// UIManager, AudioManager and LoadingIndicator singletons persist between tests. Ui() therefore
/// removes leftover pop-ups and resets the shared flags before each test. Many checks depend on
/// UIManager.Busy and currentlyPressedButton, which together decide whether a press may start and
/// whether its release reaches the callback. Destroyed objects are tested with ==, which is true
/// after Unity has destroyed them at the end of the frame.
/// </summary>
public class UiComponentTests
{
	static UIManager Ui()
	{
		Engine.UnloadScene();
		UIManager ui = SingletonComponent<UIManager>.Instance;
		// The manager outlives scene unloads, so pop-up roots left by earlier tests would still be
		// in its children.
		foreach (Transform t in ui.transform) if (t.name == "PopUpRoot") Object.DestroyImmediate(t.gameObject);
		ui.Busy = false;
		ui.currentlyPressedButton = null;
		ui.PopUpActive = false;
		return ui;
	}

	/// <summary>
	/// A press followed by a release, which is what UICamera sends for a tap.
	/// </summary>
	static void Tap(GameObject go) { go.SendMessage("OnPress", true); go.SendMessage("OnPress", false); }

	// ---- pop-ups ----

	[Fact]
	public void TwoButtonPopUpAnswersItsButtonAndLeaves()
	{
		UIManager ui = Ui();
		List<string> pressed = new List<string>();
		// The callback receives the pressed button object and closes the pop-up itself.
		PopUp popUp = ui.CreateTwoButtonPopUp("Save?", "It exists", "Yes", "No", (obj, data) => { pressed.Add(obj.name); ui.PopOff(); });
		Engine.RunFrame();
		Transform p = popUp.transform;
		Assert.Equal("Save?", p.Find("Title").GetComponent<UILabel>().text);
		Assert.Equal("It exists", p.Find("Message").GetComponent<UILabel>().text);
		Assert.Equal("No", p.Find("TwoButtons/Button2/Text").GetComponent<UILabel>().text);
		// A grey box at alpha 0.45 sits beside the pop-up under the same parent.
		Assert.Equal(0.45f, p.parent.Find("GreyBox").GetComponent<UISprite>().alpha, 3);
		Assert.True(ui.PopUpActive);

		Tap(p.Find("TwoButtons/Button2").gameObject);
		Engine.RunFrame();
		Assert.Equal(new[] { "Button2" }, pressed);
		// The pop-up is destroyed by the end of the frame after PopOff, and PopUpActive falls back
		// to false.
		Assert.True(popUp == null);
		Assert.False(ui.PopUpActive);
	}

	[Fact]
	public void BackKeyCancelsOnlyThePopUpOnTopAndPopOffTakesTheNewest()
	{
		UIManager ui = Ui();
		List<string> cancelled = new List<string>();
		// Only the lower pop-up has a cancel callback, passed as the last argument.
		PopUp lower = ui.CreateOneButtonPopUp("A", "a", "OK", null, null, (obj, data) => cancelled.Add(obj.name));
		PopUp upper = ui.CreateOneButtonPopUp("B", "b", "OK", null);
		Assert.Equal(PopUpStyle.OneButton, upper.Style);
		Assert.NotNull(upper.transform.Find("OneButton/Button1").GetComponent<CustomButton>());
		Assert.Null(upper.transform.Find("TwoButtons"));

		Engine.PressKey(KeyCode.Escape);
		Engine.RunFrame();
		// Escape goes only to the top pop-up; that one has no cancel callback, so the lower one's
		// is not called.
		Assert.Empty(cancelled);

		ui.PopOff();
		Engine.RunFrame();
		Assert.True(upper == null);
		Assert.True(lower != null);
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFrame();
		// After the top pop-up is gone, Escape reaches the lower one. Its cancel callback receives
		// the pop-up object itself, which is named "PopUp".
		Assert.Equal(new[] { "PopUp" }, cancelled);

		ui.PopOff();
		// The second PopOff runs with no pop-up left and must not fail.
		ui.PopOff();
		Engine.RunFrame();
		Assert.True(lower == null);
	}

	[Fact]
	public void PopUpTimesOutAndItsButtonsFollowTheirState()
	{
		UIManager ui = Ui();
		int released = 0, pressed = 0;
		PopUp popUp = ui.CreateOneButtonPopUp("T", "m", "OK", (o, d) => released++, (o, d) => pressed++);
		GameObject button = popUp.transform.Find("OneButton/Button1").gameObject;

		popUp.SetButtonsState(false);
		// A disabled button dims its text to 0.15 alpha and ignores taps.
		Assert.Equal(0.15f, button.transform.Find("Text").GetComponent<UILabel>().alpha, 3);
		Tap(button);
		Assert.Equal(0, released + pressed);
		popUp.SetButtonsState(true);
		Tap(button);
		Assert.Equal(1, pressed);
		// A tap fires the press callback and the release callback once each.
		Assert.Equal(1, released);

		// In the one-button style, button number 2 is the single Button1.
		popUp.SetButtonText(2, "Fine");
		popUp.SetIcon("warning");
		Assert.Equal("Fine", button.transform.Find("Text").GetComponent<UILabel>().text);
		Assert.Equal("warning", popUp.transform.Find("InfoIcon").GetComponent<UISprite>().spriteName);

		popUp.AddTimeOut(0.5f);
		Engine.RunSeconds(0.4f);
		// With a 0.5-second timeout the pop-up is still up at 0.4 seconds and gone by 0.6 seconds.
		Assert.True(popUp.Active);
		Engine.RunSeconds(0.2f);
		Assert.True(popUp == null);
	}

	[Fact]
	public void AddedSpriteAndPrefabMakeRoomInTheMessage()
	{
		UIManager ui = Ui();
		GameObject spritePrefab = new GameObject("PopUpSprite");
		spritePrefab.AddComponent<UISprite>();
		// The pop-up loads its sprite and prefab by these resource names.
		Engine.RegisterResource("PopUpSprite", spritePrefab);
		GameObject gem = new GameObject("Gem");
		Child(gem, "Count").AddComponent<UILabel>().text = "x25";
		Engine.RegisterResource("Gem", gem);
		PopUp popUp = ui.CreateTwoButtonPopUp("T", "msg", "1", "2", null);

		UISprite sprite = popUp.AddSprite("gem", 2, new Vector3(0, -40, 0));
		Assert.Equal("gem", sprite.spriteName);
		Assert.Equal(popUp.transform, sprite.transform.parent);
		Assert.Equal(-40f, sprite.transform.localPosition.y);
		GameObject prefab = popUp.AddPrefab("Gem", 1, Vector3.zero);
		Assert.Equal(popUp.transform, prefab.transform.parent);
		Assert.Equal("x25", prefab.transform.Find("Count").GetComponent<UILabel>().text);
		// Each addition reserves message lines equal to its number argument: 2 for the sprite plus
		// 1 for the prefab gives three newlines.
		Assert.Equal("msg\n\n\n", popUp.transform.Find("Message").GetComponent<UILabel>().text);

		popUp.SetButtonText(1, "Yes");
		popUp.SetButtonText(2, "No");
		Assert.Equal("Yes", popUp.transform.Find("TwoButtons/Button1/Text").GetComponent<UILabel>().text);
		Assert.Equal("No", popUp.transform.Find("TwoButtons/Button2/Text").GetComponent<UILabel>().text);
	}

	// ---- buttons ----

	static CustomButton Button(string name, List<string> log)
	{
		CustomButton b = new GameObject(name).AddComponent<CustomButton>();
		b.Data = name + "-data";
		b.CallBack = (o, d) => log.Add("press " + d);
		b.PressReleasedCallBack = (o, d) => log.Add("release " + d);
		return b;
	}

	[Fact]
	public void CustomButtonCallsBackOnPressAndRelease()
	{
		Ui();
		List<string> log = new List<string>();
		CustomButton b = Button("Go", log);
		Engine.RunFrame();
		Tap(b.gameObject);
		// The press callback comes first and the release callback follows, both with the button's
		// Data.
		Assert.Equal(new[] { "press Go-data", "release Go-data" }, log);
	}

	[Fact]
	public void OnlyOneButtonIsPressedAtATimeAndNoneWhileBusy()
	{
		UIManager ui = Ui();
		List<string> log = new List<string>();
		CustomButton a = Button("A", log), b = Button("B", log);
		a.Shortcut = KeyCode.Space;
		Engine.RunFrame();

		a.SendMessage("OnPress", true);
		Tap(b.gameObject);
		a.SendMessage("OnPress", false);
		// While A is held, a tap on B is ignored entirely.
		Assert.Equal(new[] { "press A-data", "release A-data" }, log);

		log.Clear();
		ui.Busy = true;
		Tap(a.gameObject);
		Engine.PressKey(KeyCode.Space);
		Engine.RunFrame();
		// While Busy, neither taps nor shortcut keys act, and no button is left marked as pressed.
		Assert.Empty(log);
		Assert.Null(ui.currentlyPressedButton);

		ui.Busy = false;
		Engine.PressKey(KeyCode.Space);
		Engine.RunFrame();
		// A shortcut key fires only the press callback, never the release callback.
		Assert.Equal(new[] { "press A-data" }, log);

		// Busy from while a button is held: its release lets go of it, without the callback.
		log.Clear();
		b.SendMessage("OnPress", true);
		ui.Busy = true;
		b.SendMessage("OnPress", false);
		ui.Busy = false;
		// The held button is let go, so its release callback does not fire.
		Assert.Null(ui.currentlyPressedButton);
		Assert.Equal(new[] { "press B-data" }, log);
	}

	/// <summary>
	/// A minimal singleton that counts its own Update calls, showing whether a re-made instance is
	/// live.
	/// </summary>
	class Counter : SingletonComponent<Counter>
	{
		public int updates;
		void Update() { updates++; }
	}

	[Fact]
	public void SingletonKeepsTheFirstInstanceAndIsMadeAgainAfterItIsDestroyed()
	{
		Engine.UnloadScene();
		Counter first = new GameObject("First").AddComponent<Counter>();
		Counter second = new GameObject("Second").AddComponent<Counter>();
		Assert.Same(first, Counter.Instance);
		// The duplicate is destroyed on the next frame, while the first instance stays as
		// Instance.
		Engine.RunFrame();	// the duplicate goes
		Assert.False(second);
		Assert.Same(first, Counter.Instance);

		Object.DestroyImmediate(first.gameObject);	// as a scene change does
		// Asking for Instance after the old one is destroyed makes a new one.
		Counter made = Counter.Instance;
		Engine.RunFrame();
		// The new instance is updated from the next frame on.
		Assert.Equal(1, made.updates);
		Object.DestroyImmediate(made.gameObject);
	}

	[Fact]
	public void HeldButtonSwapsSpriteAndColourAndDragOutDropsTheRelease()
	{
		UIManager ui = Ui();
		List<string> log = new List<string>();
		CustomButton b = Button("Hold", log);
		UISprite sprite = b.gameObject.AddComponent<UISprite>();
		sprite.spriteName = "up";
		sprite.color = Color.white;
		// The hold sprite and hold colour apply only while the button is pressed.
		b.onHoldSpriteName = "down";
		b.onHoldColour = Color.grey;
		Engine.RunFrame();

		b.SendMessage("OnPress", true);
		Assert.Equal("down", sprite.spriteName);
		Assert.Equal(Color.grey, sprite.color);
		b.SendMessage("OnDragOut");
		Assert.Equal("up", sprite.spriteName);
		// Dragging off restores the sprite and clears the pressed button. The later release then
		// gives no callback.
		Assert.Null(ui.currentlyPressedButton);
		b.SendMessage("OnPress", false);
		Assert.Equal(new[] { "press Hold-data" }, log);

		CustomButton cyan = Button("Cyan", log);
		UISprite cs = cyan.gameObject.AddComponent<UISprite>();
		cs.spriteName = "dot";
		cs.color = Color.white;
		cyan.cyanMe = true;
		Engine.RunFrame();
		cyan.SendMessage("OnPress", true);
		Assert.Equal(Color.cyan, cs.color);
		// With cyanMe set, the press tints the sprite cyan and leaves its name alone.
		Assert.Equal("dot", cs.spriteName);
		cyan.SendMessage("OnPress", false);
		Assert.Equal(Color.white, cs.color);

		CustomTextButton text = new GameObject("Text").AddComponent<CustomTextButton>();
		text.label = text.gameObject.AddComponent<UILabel>();
		text.label.color = Color.white;
		text.onHoldColour = Color.black;
		text.SendMessage("OnPress", true);
		Assert.Equal(Color.black, text.label.color);
		text.SendMessage("OnPress", false);
		Assert.Equal(Color.white, text.label.color);
	}

	[Fact]
	public void ScrollButtonMovedOverFiftyPixelsIsADrag()
	{
		UIManager ui = Ui();
		AudioClip swipe = AudioClip.Create("swipe", 441, 1, 44100, false);
		AudioManager audio = SingletonComponent<AudioManager>.Instance;
		// The press plays the clip at index 1. The clip is traced through the engine log.
		audio.Clips = new AudioClip[] { null, swipe };
		List<string> log = new List<string>();
		GameObject list = new GameObject("List");
		UIScrollView view = list.AddComponent<UIScrollView>();
		CustomScrollButton b = Child(list, "Item").AddComponent<CustomScrollButton>();
		b.Index = 3;
		b.Data = "clip";
		b.CallBack = (i, d) => log.Add("press " + i + d);
		b.PressReleasedCallBack = (i, d) => log.Add("release " + i + d);
		b.DragOutCallBack = (i, d) => log.Add("drag " + i + d);
		Engine.RunFrame();
		Assert.Equal(view, b.scrollView);

		Engine.SetMousePosition(new Vector3(100, 100, 0));
		int logs = Engine.Logs.Count;
		b.SendMessage("OnPress", true);
		// The clips are cleared once the press has played, so the shared AudioManager does not
		// keep this clip for other tests.
		audio.Clips = null;
		Assert.Contains(Engine.Logs.GetRange(logs, Engine.Logs.Count - logs), l => l.Contains("swipe"));
		Engine.SetMousePosition(new Vector3(100, 140, 0));
		Engine.RunFrame();
		b.SendMessage("OnPress", false);
		// A 40-pixel move stays under the 50-pixel limit, so the release still counts as a press.
		Assert.Equal(new[] { "press 3clip", "release 3clip" }, log);

		log.Clear();
		b.SendMessage("OnPress", true);
		Engine.SetMousePosition(new Vector3(100, 200, 0));
		Engine.RunFrame();
		b.SendMessage("OnPress", false);
		// A 100-pixel move is a drag, so the drag callback fires instead of the release callback.
		Assert.Equal(new[] { "press 3clip", "drag 3clip" }, log);

		log.Clear();
		b.SendMessage("OnPress", true);
		ui.Busy = true;	// from while it is held: the release lets go, without the callback
		b.SendMessage("OnPress", false);
		ui.Busy = false;
		Assert.Null(ui.currentlyPressedButton);
		Assert.Equal(new[] { "press 3clip" }, log);
	}

	// ---- loading indicator ----

	[Fact]
	public void BusyFadesTheIndicatorInSpinsItAndFadesItOut()
	{
		UIManager ui = Ui();
		LoadingIndicator li = LoadingIndicator.Instance;
		// The indicator is a persistent singleton, so its sprite is made only once across tests.
		if (li.BusySprite == null)
		{
			li.BusySprite = Child(li.gameObject, "Busy").AddComponent<UISprite>();
			li.BusySpinner = li.BusySprite.transform;
		}
		Engine.RunSeconds(2f);
		// Left idle, the indicator fades out.
		Assert.True(li.BusySprite.alpha < 0.01f);

		ui.Busy = true;
		// The manager's Busy flag is passed on to the indicator.
		Assert.True(li.Busy);
		Engine.RunSeconds(2f);
		Assert.True(li.BusySprite.alpha > 0.99f);
		Assert.NotEqual(0f, li.BusySpinner.localEulerAngles.z);

		ui.Busy = false;
		Engine.RunFrame();
		float fading = li.BusySprite.alpha;
		// The fade-out is gradual: one frame after Busy clears, alpha is between 0.5 and 0.99.
		Assert.True(fading < 0.99f && fading > 0.5f);
		Engine.RunSeconds(2f);
		Assert.True(li.BusySprite.alpha < 0.01f);
	}

	// ---- help tips ----

	static Help HelpScene(HelpTopics topic, bool overlay)
	{
		GameObject go = new GameObject("HelpButton");
		Help help = go.AddComponent<Help>();
		// Help reads these private fields; the title and message are passed through as given.
		Set(help, "Topic", topic);
		Set(help, "Title", "kHelpTitle");
		Set(help, "Message", "kHelpMessage");
		Set(help, "bUseOverlay", overlay);
		Set(help, "HideObjs", new GameObject[0]);
		GameObject o = new GameObject("Overlay");
		o.SetActive(false);
		Set(help, "OverlayObj", o);
		Set(help, "helpSprite", go.AddComponent<UISprite>());
		return help;
	}

	[Fact]
	public void HelpOverlayShowsOnPressAndCloses()
	{
		Ui();
		Help help = HelpScene(HelpTopics.ShownWardrobe, true);
		help.SendMessage("OnPress", true);
		GameObject overlay = GameObject.Find("Overlay");
		// GameObject.Find only returns active objects, so finding the overlay shows the press
		// activated it.
		Assert.NotNull(overlay);
		Assert.False(help.GetComponent<UISprite>().enabled);

		help.CloseHelp();
		Assert.False(overlay.activeSelf);
		// Closing the help hides the overlay and shows the help button's sprite again.
		Assert.True(help.GetComponent<UISprite>().enabled);
	}

	[Fact]
	public void HelpWithoutOverlayPopsUpAndInitialTopicChains()
	{
		UIManager ui = Ui();
		Help help = HelpScene(HelpTopics.ShownChin, false);
		help.CheckEnable();
		PopUp popUp = ui.GetComponentInChildren<PopUp>();
		// Without an overlay the help appears as a one-button pop-up titled with the given Title.
		Assert.Equal("kHelpTitle", popUp.transform.Find("Title").GetComponent<UILabel>().text);
		Tap(popUp.transform.Find("OneButton/Button1").gameObject);
		Engine.RunFrame();
		Assert.True(popUp == null);

		Help initial = HelpScene(HelpTopics.ShownInitial, true);
		// A disabled help ignores presses.
		help.IsEnabled = false;
		help.SendMessage("OnPress", true);
		initial.CheckEnable();
		Assert.Null(ui.GetComponentInChildren<PopUp>());
		// CheckEnable on this initial topic shows neither a pop-up nor the overlay.
		Assert.True(GameObject.Find("Overlay") == null);

		GameObject next = new GameObject("Next");
		next.SetActive(false);
		Set(initial, "NextOverlayObj", next);
		initial.ShowHelp();
		initial.CloseHelp();
		// Closing the initial help activates the next overlay and leaves its own sprite hidden.
		Assert.True(next.activeSelf);
		Assert.False(initial.GetComponent<UISprite>().enabled);
	}

	[Fact]
	public void MessagingHelpHidesObjectsWhileACustomMenuIsOpen()
	{
		UIManager ui = Ui();
		ui.CustomMenu1 = Menu("Menu1");
		ui.CustomMenu2 = Menu("Menu2");
		ui.CustomMenu3 = Menu("Menu3");
		Help help = HelpScene(HelpTopics.ShownMessaging, true);
		GameObject hidden = new GameObject("Chat");
		Set(help, "HideObjs", new[] { hidden });

		ui.CustomMenu2.Open(true);
		help.ShowHelp();
		// While CustomMenu2 is open, the messaging help hides the listed objects; once it closes,
		// they show again.
		Assert.False(hidden.activeSelf);
		ui.CustomMenu2.Close(true);
		help.ShowHelp();
		Assert.True(hidden.activeSelf);
	}

	// ---- side menu ----

	static SideMenu Menu(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<UIPanel>();
		// SideMenu finds these children by their names.
		Child(go, "BackButton").AddComponent<CustomButton>();
		Child(go, "CancelButton").AddComponent<CustomButton>();
		Child(go, "Heading").AddComponent<UILabel>();
		GameObject inv = Child(go, "InvWidget");
		GameObject view = Child(go, "SubPanel");
		view.AddComponent<UIPanel>();
		SideMenu menu = go.AddComponent<SideMenu>();
		Set(menu, "InvWidget", inv.AddComponent<UIWidget>());
		inv.AddComponent<BoxCollider>();
		Set(menu, "BgSprite", Child(go, "Bg").AddComponent<UISprite>());
		Set(menu, "BackPanel", Child(go, "BackPanel").AddComponent<UISprite>());
		Set(menu, "Scrollview", view.AddComponent<UIScrollView>());
		Set(menu, "Items", Child(go, "Items").transform);
		GameObject bar = new GameObject("Bar");
		bar.AddComponent<UIWidget>();
		bar.AddComponent<BoxCollider>().size = new Vector3(10, 100, 1);
		bar.SetActive(false);
		// The same inactive bar is used for both bar types. Its 100-unit collider height sets the
		// spacing between stacked bars.
		Set(menu, "BarPrefabs", new List<GameObject> { bar, bar });
		return menu;
	}

	[Fact]
	public void SideMenuSetsUpOpensAndClosesWithEvents()
	{
		UIManager ui = Ui();
		ui.panelWidth = 400;
		ui.panelHeight = 800;
		SideMenu menu = Menu("Menu");
		List<string> events = new List<string>();
		System.Action<string> opened = n => events.Add("open " + n), closed = n => events.Add("close " + n);
		SideMenu.openEvent += opened;
		SideMenu.closeEvent += closed;
		try
		{
			menu.SetUp();
			Assert.False(menu.gameObject.activeSelf);
			// Closed, the menu is inactive one panel width to the left of its open x: −200 − 400 =
			// −600. Its y is half the panel height.
			Assert.Equal(new Vector3(-600, 400, 0), menu.transform.localPosition);
			BoxCollider bc = menu.transform.Find("InvWidget").GetComponent<BoxCollider>();
			// The collider covers the panel: half the width across and half the height down.
			Assert.Equal(new Vector3(200, -400, 0), bc.center);
			Assert.Equal(-131f, menu.transform.Find("Bg").localPosition.y);
			// The background starts 131 below the top and fills the rest: 800 − 131 = 669.
			Assert.Equal(669, menu.transform.Find("Bg").GetComponent<UISprite>().height);

			menu.Open(false);
			Assert.True(menu.IsActive());
			// Open, x is minus half the panel width.
			Assert.Equal(-200f, menu.transform.localPosition.x);
			menu.MenuButtonPressed(true);
			Assert.False(menu.gameObject.activeSelf);
			// The events fire once each, in order, with the menu's name.
			Assert.Equal(new[] { "open Menu", "close Menu" }, events);
		}
		finally
		{
			SideMenu.openEvent -= opened;
			SideMenu.closeEvent -= closed;
		}
	}

	[Fact]
	public void RightEdgeMenuDragsWithinItsClampsOnlyWhileClosed()
	{
		UIManager ui = Ui();
		ui.panelWidth = 400;
		ui.panelHeight = 800;
		SideMenu menu = Menu("Menu");
		GameObject handle = new GameObject("Handle");
		handle.AddComponent<BoxCollider>();
		handle.SetActive(false);
		Set(menu, "DragPrefab", handle);
		menu.RightEdge = true;
		menu.Draggable = true;
		menu.SetUp();
		// A right-edge menu rests at plus half the panel width and stays active, so its handle can
		// be pulled.
		Assert.Equal(200f, menu.transform.localPosition.x);
		Assert.True(menu.gameObject.activeSelf);	// left out to be pulled by its handle
		Transform drag = menu.transform.Find("Handle(Clone)");
		Assert.True(drag.gameObject.activeSelf);
		Assert.Equal(new Vector3(-18, -250, 0), drag.localPosition);
		Assert.Equal(-32f, drag.GetComponent<BoxCollider>().center.x);

		menu.OnDragged(new Vector2(-150, 0));
		Assert.True(menu.IsActive());
		// A drag moves the menu by its x: 200 − 150 = 50.
		Assert.Equal(50f, menu.transform.localPosition.x);
		menu.OnDragged(new Vector2(-1000, 0));
		// The drag is clamped at −201.
		Assert.Equal(-201f, menu.transform.localPosition.x);
		menu.DragEnd();
		// Ending the drag leaves the menu not active.
		Assert.False(menu.IsActive());

		menu.Open(true);
		menu.OnDragged(new Vector2(300, 0));
		// Once the menu is open, drags no longer move it.
		Assert.Equal(-201f, menu.transform.localPosition.x);
	}

	[Fact]
	public void BarsStackDownAndRemovedEntriesGo()
	{
		UIManager ui = Ui();
		ui.panelWidth = 400;
		ui.panelHeight = 800;
		SideMenu menu = Menu("Menu");
		menu.SetUp();
		GameObject first = menu.AddBarToPanel(eBarType.Heading);
		GameObject second = menu.AddBarToPanel(eBarType.Item);
		Assert.Equal(new Vector3(200, -186, 0), first.transform.localPosition);
		// Bars stack 100 units apart below the first one at −186.
		Assert.Equal(-286f, second.transform.localPosition.y);
		Assert.Equal(400, second.GetComponent<UIWidget>().width);
		// Bar widget width and collider width both follow panelWidth.
		Assert.Equal(400f, first.GetComponent<BoxCollider>().size.x);

		Child(menu.transform.Find("Items").gameObject, "Icon");
		menu.RemoveEntries();
		Engine.RunFrame();
		Assert.True(first == null && second == null);
		// RemoveEntries destroys the bars and all children of Items, but keeps SubPanel.
		Assert.Equal(0, menu.transform.Find("Items").childCount);
		Assert.NotNull(menu.transform.Find("SubPanel"));
		// The bar position restarts after removal, and calling SetUp again does not shift it.
		Assert.Equal(-186f, menu.AddBarToPanel(eBarType.Heading).transform.localPosition.y);	// under the header again
		menu.SetUp();
		Assert.Equal(-186f, menu.AddBarToPanel(eBarType.Heading).transform.localPosition.y);
	}

	[Fact]
	public void TitleAndBackKeyCloseThroughUIManager()
	{
		UIManager ui = Ui();
		SideMenu menu = Menu("Menu");
		menu.SetTitle("kMenuTitle");
		Assert.Equal("kMenuTitle", menu.GetTitle());
		menu.AddCancelButton(true);
		menu.SetUp();
		menu.Open(true);
		Engine.RunFrame();

		Engine.PressKey(KeyCode.Escape);
		Engine.RunFrame();
		// Escape goes through UIManager and closes the open menu.
		Assert.False(menu.IsActive());
		Assert.False(menu.gameObject.activeSelf);

		menu.AddBackButton(true);
		menu.Open(true);
		// The back button callback closes the menu it is given.
		ui.BackButtonCB(menu, null, null);
		Assert.False(menu.gameObject.activeSelf);

		// A tap on Cancel closes the menu during the press and lets the press go.
		menu.Open(true);
		UICamera.Press(menu.transform.Find("CancelButton").gameObject, true);
		Assert.False(menu.gameObject.activeSelf);
		// The press closes the menu before any release, and no button is left marked as pressed.
		Assert.Null(ui.currentlyPressedButton);
	}
}
