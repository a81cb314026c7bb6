/*
 * Shows a help tip either by enabling overlay objects or, without an overlay, by asking UIManager
 * for a one-button pop-up with the localized Title and Message. A press on this object, or
 * CheckEnable for four topics, calls ShowHelp. HelpCB dismisses the tip: it hides the overlay and
 * then either shows NextOverlayObj for the ShownInitial topic, chaining to the next tip, or
 * re-enables helpSprite; for the pop-up it pops it off. HideObjects acts only for the
 * ShownMessaging topic.
 */
namespace DRANEVIK
{	
	using UnityEngine;
	
	
	/* For showing help tips on top of other overlays. 
	 * Uses Message Box style overlay, or a custom one.
	 * Can chain more than one tip together.
	 */
	public class Help : MonoBehaviour
	{
		public bool IsEnabled
		{
			get
			{
				return bEnabled;
			}
			set
			{
				bEnabled = value;
			}
		}

		public bool IsUsingOverlay
		{
			get
			{
				return bUseOverlay;
			}
			set
			{
				bUseOverlay = value;
			}
		}
		
		/** Public functions **/
		public void CheckEnable()
		{
			if (bDebug == true)
			{
				Debug.Log ("Help - Check Enable - Topic: " + Topic.ToString ());
			}
			if (Topic == HelpTopics.ShownWardrobe
				|| Topic == HelpTopics.ShownInteraction
				|| Topic == HelpTopics.ShownMessaging
				|| Topic == HelpTopics.ShownChin)
			{
				if (bDebug == true)
				{
					Debug.Log ("Help - Check Enable - Settings Has No Topic: " + Topic.ToString () + ", Showing Help and Saving Settings ...");
				}
				
				ShowHelp();
			}
		}
		
		public void ShowHelp()
		{
			if (bUseOverlay && OverlayObj != null)
			{
				bool bHasInitial = true;
				if (bDebug == true)
				{
					Debug.Log("Help - ShowHelp - Has Initial: " + bHasInitial);
				}
				if (InitialObj != null && !bHasInitial)
				{
					if (bDebug == true)
					{
						Debug.Log("Help - ShowHelp - Showing Initial");
					}
					InitialObj.SetActive(true);
				}
				else
				{
					OverlayObj.SetActive(true);
				}
				if (ShowObj != null)
				{
					ShowObj.SetActive(true);
				}
				if (helpSprite != null)
				{
					// The help sprite is hidden while the overlay shows; HelpCB enables it again.
					helpSprite.enabled = false;
				}
				HideObjects();
			}
			else
			{
				UIManager uiMan = SingletonComponent<Manager>.Instance.uiMan;
				if (uiMan)
				{
					// The OK button calls HelpCB, which closes the pop-up through PopOff.
					uiMan.CreateOneButtonPopUp(Localization.Get(Title), Localization.Get(Message), Localization.Get("kOK"), new CustomButtonCB(HelpCB), null, null);
				}
			}
		}
		
		/* Private */
		/** Variables **/
		[SerializeField] private string Title; 
		[SerializeField] private string Message; 
		[SerializeField] private HelpTopics Topic;
		[SerializeField] private bool bUseOverlay;
		[SerializeField] private GameObject OverlayObj;
		[SerializeField] private GameObject ShowObj;
		[SerializeField] private UISprite helpSprite;

		[SerializeField] private GameObject InitialObj;
		[SerializeField] private GameObject NextOverlayObj;
		[SerializeField] private GameObject[] HideObjs;

		[SerializeField] bool bEnabled = true;
		
		/// <summary>
		/// Static, so one flag turns the logging on for every Help instance.
		/// </summary>
		private static bool bDebug = false;
		
		private void HideObjects()
		{
			// An empty HideObjs leaves everything as it is.
			if (HideObjs.Length > 0)
			{
				if (bDebug == true)
				{
					Debug.Log ("Help - HideObjects - Num: " + HideObjs.Length + ", Topic: " + Topic);
				}
				if (Topic == HelpTopics.ShownMessaging)
				{
					// With any of the three custom menus open, every listed object is hidden; with
					// none open, every one is shown.
					if (SingletonComponent<Manager>.Instance.uiMan.CustomMenu1.IsActive() ||
					    SingletonComponent<Manager>.Instance.uiMan.CustomMenu2.IsActive() ||
					    SingletonComponent<Manager>.Instance.uiMan.CustomMenu3.IsActive())
					{
						if (bDebug == true)
						{
							Debug.Log ("Help - HideObjects - Hiding Objects ...");
						}
						foreach (GameObject obj in HideObjs)
						{
							if (bDebug == true)
							{
								Debug.Log ("Help - HideObjects - Hiding Object: " + obj.name);
							}
							obj.SetActive(false);
						}
					}
					else
					{
						if (bDebug == true)
						{
							Debug.Log ("Help - HideObjects - Showing Objects ...");
						}
						foreach (GameObject obj in HideObjs)
						{
							if (bDebug == true)
							{
								Debug.Log ("Help - HideObjects - Showing Object: " + obj.name);
							}
							obj.SetActive(true);
						}
					}
				}
			}
		}
		
		void OnPress (bool isPressed)
		{
			// Only the press, not the release, opens help, and only while bEnabled.
			if (isPressed && bEnabled)
			{
				ShowHelp ();
				
				SingletonComponent<Manager>.Instance.audioMan.PlaySound(ClipType.ButtonPress);
			}
		}
		
		/** Pop-up Callbacks **/
		public void HelpCB(GameObject obj, string data)
		{
			if (bUseOverlay && OverlayObj != null)
			{
				// Only the ShownInitial topic chains to a next overlay; other topics end here.
				if(NextOverlayObj != null && Topic == HelpTopics.ShownInitial)
				{
					OverlayObj.SetActive(false);
					NextOverlayObj.SetActive(true);
				}
				else
				{
					OverlayObj.SetActive(false);
					if (helpSprite != null)
					{
						helpSprite.enabled = true;
					}
				}
			}
			else
			{
				SingletonComponent<Manager>.Instance.uiMan.PopOff();
			}
		}
		public void CloseHelp()
		{
			// HelpCB ignores its arguments, so nulls are enough.
			HelpCB(null, null);
		}
	}
}
