namespace DRANEVIK
{
	using UnityEngine;
	using System.Collections.Generic;


	/* Shared UI state (busy flag, pressed button, panel size, the custom side menus) and the
	 * message-box pop-ups, which are built in code so that an on-demand instance can show them.
	 */
	public class UIManager : SingletonComponent<UIManager>
	{
		/// <summary>
		/// True while something loads; buttons ignore presses and the loading indicator shows.
		/// </summary>
		public bool Busy
		{
			get
			{
				return mBusy;
			}
			set
			{
				mBusy = value;
				LoadingIndicator.Instance.Busy = value;
			}
		}

		public GameObject currentlyPressedButton;
		public bool PopUpActive;

		// The UI's size, that SideMenu.SetUp lays its panels out in.
		public float panelWidth;
		public float panelHeight;

		public SideMenu CustomMenu1;
		public SideMenu CustomMenu2;
		public SideMenu CustomMenu3;

		/// <summary>
		/// callBack runs when a button is released, pressCallBack when it is pressed, both with the
		/// button's object ("Button1"); cancelCallBack runs, with the PopUp's object, on the back
		/// key (Escape) while this pop-up is the newest one.
		/// </summary>
		public PopUp CreateOneButtonPopUp(string title, string message, string buttonText, CustomButtonCB callBack, CustomButtonCB pressCallBack = null, CustomButtonCB cancelCallBack = null)
		{
			return CreatePopUp(PopUpStyle.OneButton, title, message, new string[] { buttonText }, callBack, pressCallBack, cancelCallBack);
		}

		/// <summary>
		/// As CreateOneButtonPopUp, with buttons "Button1" and "Button2".
		/// </summary>
		public PopUp CreateTwoButtonPopUp(string title, string message, string button1Text, string button2Text, CustomButtonCB callBack, CustomButtonCB pressCallBack = null, CustomButtonCB cancelCallBack = null)
		{
			return CreatePopUp(PopUpStyle.TwoButtons, title, message, new string[] { button1Text, button2Text }, callBack, pressCallBack, cancelCallBack);
		}

		/// <summary>
		/// The newest pop-up still showing leaves; PopUp.Update destroys it.
		/// </summary>
		public void PopOff()
		{
			PopUpEntry top = TopPopUp();
			if (top != null)
			{
				top.popUp.Active = false;
			}
		}

		// Both run on the button's press; the menu closes under the finger, so its release never
		// comes and the press is let go here.
		public void CancelButtonCB(SideMenu menu, GameObject obj, string data)
		{
			currentlyPressedButton = null;
			menu.Close(false);
		}

		public void BackButtonCB(SideMenu menu, GameObject obj, string data)
		{
			currentlyPressedButton = null;
			menu.Close(false);
		}


		/* Private */
		private class PopUpEntry
		{
			public PopUp popUp;
			public CustomButtonCB cancelCallBack;
		}

		private bool mBusy;
		private List<PopUpEntry> mPopUps = new List<PopUpEntry>();

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				PopUpEntry top = TopPopUp();
				if (top != null && top.cancelCallBack != null)
				{
					top.cancelCallBack(top.popUp.gameObject, null);
				}
			}
		}

		/// <summary>
		/// Forgets pop-ups that left (popped off, timed out, or destroyed with their scene) and
		/// returns the newest still showing.
		/// </summary>
		private PopUpEntry TopPopUp()
		{
			mPopUps.RemoveAll(e => e.popUp == null || !e.popUp.Active);
			return mPopUps.Count > 0 ? mPopUps[mPopUps.Count - 1] : null;
		}

		/// <summary>
		/// Builds what PopUp expects: a root holding "GreyBox" and the PopUp object, which holds
		/// "Title", "Message", "InfoIcon" and the style's button group. PopUp is added last, as its
		/// Awake looks for the GreyBox.
		/// </summary>
		private PopUp CreatePopUp(PopUpStyle style, string title, string message, string[] buttonTexts, CustomButtonCB callBack, CustomButtonCB pressCallBack, CustomButtonCB cancelCallBack)
		{
			GameObject root = AddChild(transform, "PopUpRoot");
			AddChild(root.transform, "GreyBox").AddComponent<UISprite>();

			GameObject popUpObj = AddChild(root.transform, "PopUp");
			AddChild(popUpObj.transform, "Title").AddComponent<UILabel>().text = title;
			AddChild(popUpObj.transform, "Message").AddComponent<UILabel>().text = message;
			AddChild(popUpObj.transform, "InfoIcon").AddComponent<UISprite>();

			GameObject group = AddChild(popUpObj.transform, style.ToString());
			for (int i = 0; i < buttonTexts.Length; i++)
			{
				GameObject buttonObj = AddChild(group.transform, "Button" + (i + 1));
				CustomButton button = buttonObj.AddComponent<CustomButton>();
				button.PressReleasedCallBack = callBack;
				button.CallBack = pressCallBack;
				AddChild(buttonObj.transform, "Text").AddComponent<UILabel>().text = buttonTexts[i];
			}

			PopUp popUp = popUpObj.AddComponent<PopUp>();
			popUp.Style = style;

			PopUpEntry entry = new PopUpEntry();
			entry.popUp = popUp;
			entry.cancelCallBack = cancelCallBack;
			mPopUps.Add(entry);
			return popUp;
		}

		private static GameObject AddChild(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			return go;
		}
	}
}
