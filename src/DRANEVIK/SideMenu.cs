/*
 * Runs a side menu anchored to the left or right screen edge, holding a vertical scroll view of
 * bars. Awake wires the back and cancel buttons, both on Escape, and sets defaults. Callers then
 * set properties such as RightEdge, Draggable and PanelDepth and call SetUp, which sizes the panel
 * from UIManager, works out the off-screen and on-screen x and the drag range, and resets the bar
 * cursor. AddBarToPanel stacks bars from that cursor and RemoveEntries clears them. Open and Close
 * raise shared static events, and a draggable menu that isn't active can be pulled out by
 * OnDragged.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace DRANEVIK
{
	public class SideMenu : MonoBehaviour 
	{
		/// <summary>
		/// Static, so every SideMenu instance raises these, and subscribers receive the menu
		/// GameObject's name.
		/// </summary>
		public static event Action<string> openEvent;
		public static event Action<string> closeEvent;
		
		
		public enum eMenuType
		{
			Right,
			Left,
			Custom1,
            Custom2,
            Custom3
		}

		string mType = string.Empty;
		public bool SetOtherActive
		{
			get { return mOtherActive; }
			set { mOtherActive = value; }
		}
		
		public bool RightEdge
		{
			get { return mRightEdge; }
			set { mRightEdge = value; }
		}
		
		
		public bool Draggable
		{
			get { return mDraggable; }
			set { mDraggable = value; }
		}
		
		
		public string Filter
		{
			get { return mFilter; }
			set { mFilter = value; }
		}
		
		
		public float ScrollViewOffset
		{
			get { return mScrollViewOffset; }
			set { mScrollViewOffset = value; }     // space at top of panel
		}
		
		
		public int PanelDepth
		{
			get { return mPanelDepth; }
			set { mPanelDepth = value; }
		}
		
		
		public eMenuType MenuType
		{
			get { return mMenuType; }
			set { mMenuType = value; }
		}



		void Awake()
		{			
			mOwnedState = 0;
			
			PanelDepth = 5;
			mSubPanel = 0;
			
			mActive = false;
			mRightEdge = false;
			mDraggable = false;
			mScrollViewOffset = 136;
			
			mMenuList = new List<GameObject>();
			
			mHasCancelButton = false;
			mHasBackButton = false;
			
			mBackButton = transform.Find("BackButton").gameObject;
			mCancelButton = transform.Find("CancelButton").gameObject;
			
			CustomButton cb = mCancelButton.GetComponent<CustomButton>();
			cb.CallBack = CancelButtonCB;
			cb.Shortcut = KeyCode.Escape;

			cb = mBackButton.GetComponent<CustomButton>();
			cb.CallBack = BackButtonCB;
			cb.Shortcut = KeyCode.Escape;
			
			mTagFilter = new Dictionary<string, bool>();
			mTagHeadingFilter = new Dictionary<string, bool>();
	}
		
		/// <summary>
		/// Reads mRightEdge, mDraggable, mScrollViewOffset and mPanelDepth, so set those first. It
		/// can be called again and resets filters, scroll position and the bar cursor each time.
		/// bgOffset extends the background that many units up into the header area.
		/// </summary>
		public void SetUp(float bgOffset = 5)
		{
			mTagFilter.Clear();
			mTagHeadingFilter.Clear();

			mGrid = null;
			mFilter = string.Empty;
			mAdvancedFilter = false;
			mAnyFilter = false;
			mOpen = false;
			mActive = false;
			mDragging = false;
			
			mUIMan = SingletonComponent<UIManager>.Instance;
			float panelWidth = mUIMan.panelWidth;
			mPanelWidth = panelWidth;
			float panelHeight = mUIMan.panelHeight;
			
			Scrollview.transform.localPosition = Vector3.zero;
			transform.GetComponent<UIPanel>().depth = mPanelDepth;
			
			InvWidget.width = (int)panelWidth + 6;
			InvWidget.height = (int)panelHeight + 3;
			
			
			// The collider spans the rectangle to the right of and below the menu origin, e.g. a
			// 400 by 800 panel gets center (200, -400).
			BoxCollider bc = InvWidget.GetComponent<BoxCollider>();
			bc.size = new Vector3(panelWidth, panelHeight, 1.0f);
			bc.center = new Vector3(panelWidth / 2.0f, -panelHeight / 2.0f, 0.0f);
			bc.gameObject.SetActive(true);
			
			
			// With the default offset 136 and bgOffset 5, the background starts at y -131 and is
			// panelHeight - 131 tall.
			BgSprite.transform.localPosition = new Vector3(0, -(mScrollViewOffset - bgOffset), 0);
			BgSprite.width = (int)panelWidth + 6;
			BgSprite.height = (int)(panelHeight - mScrollViewOffset + bgOffset);
			
			// For panel width W on the right edge, off is W/2 and on is W/2 - W - 1 (W 400 gives
			// 200 and -201). On the left edge, off is -W/2 - W and on is -W/2 (-600 and -200).
			if(mRightEdge)
			{
				mOffPos = mUIMan.panelWidth / 2;
				mOnPos = mOffPos - panelWidth - 1.0f;
			}
			else
			{
				mOffPos = - mUIMan.panelWidth / 2 - panelWidth;
				mOnPos = mOffPos + panelWidth;
			}
			transform.localPosition = new Vector3( mOffPos, panelHeight / 2, 0);
			
			Scrollview.movement = UIScrollView.Movement.Vertical;
			
			
			UIPanel sp = Scrollview.gameObject.GetComponent<UIPanel>();
			// The scroll view's visible top sits mScrollViewOffset below the menu top, and its
			// panel draws one depth above the menu panel.
			sp.topAnchor.SetVertical(InvWidget.transform, -mScrollViewOffset);
			sp.depth = mPanelDepth + 1;
			
			mBackButton.SetActive(mHasBackButton);
			mCancelButton.SetActive(mHasCancelButton);
			
			// A draggable menu's drag handle is made from DragPrefab, under the menu, at its first
			// SetUp.
			if(mDraggable && !mDragObject)
			{
				mDragObject = Instantiate(DragPrefab) as GameObject;
				mDragObject.transform.parent = transform;
			}
			if(mDragObject)
			{
				mDragObject.SetActive(mDraggable);
			}
			
			// The handle sits 18 units left of a right-edge menu or 18 units right of a left-edge
			// one, with its collider center moved 32 further the same way.
			if(mDraggable)
			{
				BoxCollider dbc = mDragObject.GetComponent<BoxCollider>();
				Vector3 dcenter = dbc.center;
				
				if(mRightEdge)
				{
					mDragObject.transform.localPosition = new Vector3(-18, -250, 0);
					dcenter.x = -32;
				}
				else
				{
					mDragObject.transform.localPosition = new Vector3(panelWidth + 18, -250, 0);
					dcenter.x = 32;
				}
				
				dbc.center = dcenter;
				mDragObject.transform.localScale = Vector3.one;
			}

			// The clamp range always runs from the lower x to the higher: right edge [on, off],
			// left edge [off, on].
			if(mRightEdge)
			{
				mClampFrom = mOnPos;
				mClampTo = mOffPos;
			}
			else
			{
				mClampTo = mOnPos;
				mClampFrom = mOffPos;
			}
			
			
			// New bars start under the header, however often SetUp is called.
			mPanelYPos = -mScrollViewOffset;
			// A non-draggable menu stays hidden until Open; a draggable one stays active so its
			// handle can be dragged.
			if(!mDraggable)
			{
				Active(false);
			}
		}
		
		
		public void SetScrollViewEnabled(bool bEnable)
		{
			if(Scrollview != null)
			{
				Scrollview.enabled = bEnable;
			}
		}
		
		
		public void SetInvWidgetBC(bool active)
		{
			BoxCollider bc = InvWidget.GetComponent<BoxCollider>();
			bc.gameObject.SetActive(active);
		}
		
		
		public void AddBackButton(bool hasBack)
		{
			mHasBackButton = hasBack;
			mBackButton.SetActive(hasBack);
		}
		
		
		public void AddCancelButton(bool hasCancel)
		{
			mHasCancelButton = hasCancel;
			mCancelButton.SetActive(hasCancel);
		}


		public void AddHeading(bool hasHeading)
		{
			BackPanel.gameObject.SetActive(hasHeading);
			transform.Find("Heading").gameObject.SetActive(hasHeading);
		}
		
		
		public void OffsetBackPanel(Vector3 offsetPos, int offsetWidth)
		{
			Vector3 offset = BackPanel.transform.localPosition;
			offset += offsetPos;
			BackPanel.transform.localPosition = offset;
			
			BackPanel.GetComponent<UISprite>().width += offsetWidth;
		}
		
		
		/// <summary>
		/// Both button callbacks forward to UIManager with this menu, and do nothing before SetUp
		/// has stored mUIMan.
		/// </summary>
		void CancelButtonCB (GameObject obj, string data)
		{
			if(mUIMan != null)
			{
				mUIMan.CancelButtonCB(this, obj, data);
			}
		}
		
		
		void BackButtonCB(GameObject obj, string data)
		{
			if(mUIMan != null)
			{
				mUIMan.BackButtonCB(this, obj, data);
			}
		}
		
		
		public bool IsActive()
		{
			return mActive || (!mActive && mDragging);
		}		
		
		
		public void Update()
		{
		}
		
		
		/// <summary>
		/// Only a menu that isn't active follows drags, with x clamped to the SetUp range: a
		/// left-edge menu with W 400 at -600 goes to -450 when dragged 150, and stops at -200 when
		/// dragged 500.
		/// </summary>
		public void OnDragged(Vector2 drag)
		{
			if(!mActive)
			{
				mDragging = true;
				Vector3 panelPos = transform.localPosition;
				panelPos.x = Mathf.Clamp( panelPos.x + drag.x , mClampFrom, mClampTo);
				transform.localPosition = panelPos;
			}
		}
		
		
		public void DragEnd()
		{
			mDragging = false;
		}
		
		
		/// <summary>
		/// NGUI press messages on this object start or end dragging, but only while the menu isn't
		/// active.
		/// </summary>
		void OnPress(bool isPressed)
		{
			if(!mActive)
			{
			   	mDragging = isPressed;
			}
		}
		
		
		public void MenuButtonPressed(bool isPressed)
		{
			if(mOpen && isPressed)
			{
				Close(false, false);
			}
		}
		
		
        /// <summary>
        /// Clears mOpen and mActive, deactivates the menu at once and raises closeEvent with the
        /// GameObject's name.
        /// </summary>
        public void Close(bool forceClosed, bool invert = false)
		{
            forceClosed = true;
			if(forceClosed)
			{
				mOpen = false;
				mActive = false;
				Active(false);
			}
			else
			{
				float fromPos = mOffPos;
				
				if(invert)
				{
					fromPos = -mUIMan.panelWidth * 2;
				}
				
				iTween.MoveTo(gameObject, iTween.Hash("x", fromPos,"easeType", "easeInOutExpo", "isLocal", true, "onComplete", "OnDoorsClosedComplete", "onCompleteTarget", gameObject));
				
				SingletonComponent<Manager>.Instance.audioMan.PlaySound(ClipType.MenuSlideIn);
			}
			
			if(closeEvent != null)
			{
				if( gameObject != null )
					closeEvent( gameObject.name );
			}
		}
		
		
		/// <summary>
		/// iTween calls this by name through the onComplete key when a slide-out ends; it leaves
		/// the same state as an immediate close.
		/// </summary>
		void OnDoorsClosedComplete()
		{
			mOpen = false;
			mActive = false;
			Active(false);
		}
		
		
		/// <summary>
		/// Activates a non-draggable menu, marks it active and open, sets x to mOnPos and raises
		/// openEvent with the GameObject's name.
		/// </summary>
		public void Open(bool forceOn)
		{
            forceOn = true;
			if(!mDraggable)
			{
				gameObject.SetActive(true);
			}
			
			mActive = true;
			
			if(forceOn)
			{
				mOpen = true;
				Vector3 panelPos = transform.localPosition;
				panelPos.x = mOnPos;
				transform.localPosition = panelPos;
			}
			else
			{
				iTween.MoveTo(gameObject, iTween.Hash("x", mOnPos,"easeType", "easeInOutExpo", "isLocal", true, "onComplete", "OnDoorsOpenComplete", "onCompleteTarget", gameObject));		
				SingletonComponent<Manager>.Instance.audioMan.PlaySound(ClipType.MenuSlideOut);
			}
			
			if(openEvent != null)
			{
				if( gameObject != null )
					openEvent( gameObject.name );
			}
		}
		
		
		void OnDoorsOpenComplete()
		{
			mActive = true;
			mOpen = true;
		}
		
		
		/// <summary>
		/// The heading holds the localized text for the token, so GetTitle returns that text, not
		/// the token.
		/// </summary>
		public void SetTitle(string textToken)
		{
			transform.Find("Heading").gameObject.GetComponent<UILabel>().text = Localization.Get(textToken);
		}
		
		
		public string GetTitle()
		{
			return transform.Find("Heading").gameObject.GetComponent<UILabel>().text;
		}


		/// <summary>
		/// Instantiates BarPrefabs[(int)barType] under the scroll view and stacks it below the
		/// previous bar. With mPanelYPos -136 and a collider height of 60, the bar is centered at y
		/// -166 and x W/2, and the next bar starts at -196. Collider and widget widths are set to
		/// the panel width.
		/// </summary>
		public GameObject AddBarToPanel(eBarType barType)
		{
            GameObject bar = Instantiate(BarPrefabs[(int)barType]) as GameObject;
			bar.transform.parent        = Scrollview.transform;
			bar.transform.localScale    = Vector3.one;
			
            BoxCollider bc              = bar.GetComponent<BoxCollider>();
			bc.size                     = new Vector3(mPanelWidth, bc.size.y, bc.size.z);      // modify size per panel dimension
			
			
			float prefabHeight = bc.size.y;
			float ypos = mPanelYPos - prefabHeight / 2;

			bar.transform.localPosition = new Vector3(mPanelWidth / 2, ypos, 0);
			bar.GetComponent<UIWidget>().width = (int)mPanelWidth;
			
			mMenuList.Add(bar);
			mPanelYPos -= prefabHeight;
			
			return bar;
		}
		
		
		/// <summary>
		/// Destroys every descendant of the scroll view except objects named "SubPanel", and every
		/// child of Items. mPanelYPos goes back under the header, so later bars start there.
		/// </summary>
		public void RemoveEntries()
		{
			mPanelYPos = -mScrollViewOffset;
			Transform[] trList = Scrollview.GetComponentsInChildren<Transform>(true);
			foreach(Transform tr in trList)
			{
				if(tr.name != "SubPanel")
				{
					Destroy(tr.gameObject);
				}
			}

			trList = Items.GetComponentsInChildren<Transform>(true);
			foreach(Transform tr in trList)
			{
				if(tr.name != "Items")
				{
					Destroy(tr.gameObject);
				}
			}
			
			mMenuList.Clear();
			mTagHeadingFilter.Clear();
			mTagFilter.Clear();
		}
		

		public void Active(bool active)
		{
			gameObject.SetActive(active);
		}
		
		
		/// <summary>
		/// Places the scroll view 8 units above the header line, e.g. y -128 for the default offset
		/// of 136.
		/// </summary>
		public void GridRepositioned()
		{
			Vector3 offset = Scrollview.transform.localPosition;
			offset.y = -mScrollViewOffset + 8;
			Scrollview.transform.localPosition = offset;
		}
		
		
		void GridOnDragFinished()
		{
		}
		

		
		static bool bDebug = false;
		
		bool mDragging;
		bool mActive;
		
		bool mOpen;
		
		
		/// <summary>
		/// Top y of the next bar in scroll-view space; it starts at -mScrollViewOffset and
		/// decreases as bars are added.
		/// </summary>
		float mPanelYPos;
		bool mOtherActive;
		float mPanelWidth;
		float mPanelHeight;
		float mClampFrom;
		float mClampTo;
		
		UIManager mUIMan;
		
		
		bool mRightEdge;
		
		float mOffPos;
		
		float mOnPos;
		
		bool mDraggable;
		
		GameObject mDragObject;

		// filtering - filter is blank for no filters
		string mFilter;
		bool mAdvancedFilter;
		
		Dictionary<string, bool> mTagFilter;

		Dictionary<string, bool> mTagHeadingFilter;

		bool mAnyFilter;

		UIInput mSearchInput;
		
		
		float mScrollViewOffset;
		

		List<GameObject> mMenuList;
		
		Transform mProfileSelectorSprT;
		UILabel mProfileNameLabel;
		UILabel mProfileDOBLabel;
		UILabel mProfileVBuxLabel;
		UILabel mProfileGemsLabel;

		public UILabel debugText1;
		public UILabel debugText2;
		
		float updateItemIconsTimer;
		static float updateItemIconsTime = 1.0f;
		
		int mSubPanel;
		
		GameObject mProfileVBuxContainerObj;
		
        static bool DebugItemVisible = false;
		
		GameObject mSearchObject;
		
		int mPanelDepth;
		
		Transform mSelectionIcon;
		
		[SerializeField]
		GameObject DragPrefab;
		
		[SerializeField]
		GameObject ProfilePrefab;
		
		[SerializeField]
		UIWidget InvWidget;
		
		[SerializeField]
		UISprite BgSprite;
		
		[SerializeField]
		UISprite BackPanel;
		
		[SerializeField]
		UIScrollView Scrollview;
		

		// grid
		[SerializeField]
		Transform Items;
		
		UIGrid mGrid;
		
		[SerializeField]
		List<GameObject> BarPrefabs;
		

		[SerializeField]
		GameObject ItemPrefab;

		[SerializeField]
		GameObject AnimationItemPrefab;
		
		GameObject mBackButton;
		GameObject mCancelButton;
		
		int mOwnedState;
		
		
		// Shop items
		UILabel mAccountLabel;
		UILabel mGemsLabel;	
		GameObject mBuyButtonObj;
		UILabel mBuyWearLabel;
		GameObject mBuyVBuxButtonObj;
		GameObject mGetGemsButtonObj;
		
		[SerializeField]
		GameObject FullScreenPrefab;

		eMenuType mMenuType;

		bool mHasBackButton;
		bool mHasCancelButton;
		
		GameObject mAchievementObj;
	}
}
