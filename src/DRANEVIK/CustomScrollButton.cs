/*
 * A button inside a UIScrollView that reports press and release with its Index and Data, and still
 * forwards presses and drags to the scroll view so the list can scroll. Like CustomButton, it
 * claims UIManager's currentlyPressedButton on press. Update cancels a press once the pointer
 * moves more than 50 pixels, calling the drag-out callback; a cancelled press then skips its
 * release callback and sound but still frees the shared slot.
 */
namespace DRANEVIK
{
	using UnityEngine;
	
	
	/* Modified scroll view button.
	 * Similar to Message Box style button except for disabling a drag when that occurs 
	 * and adding an Index and string Data to the callbacks.
	 */
	public class CustomScrollButton : MonoBehaviour
	{
		public UIScrollView scrollView;
	
		public CustomScrollButtonCB CallBack
		{
			set
			{
				mCallBack = value;
			}
		}
		public CustomScrollButtonCB PressReleasedCallBack
		{
			set
			{
				mPressReleasedCallBack = value;
			}
		}
		public CustomScrollButtonCB DragOutCallBack
		{
			set
			{
				mDragOutCallBack = value;
			}
		}
		public int Index
		{
			get
			{
				return mIndex;
			}
			set
			{
				mIndex = value;
			}
		}
		public string Data
		{
			get
			{
				return mData;
			}
			
			set
			{
				mData = value;
			}
		}
		
		private CustomScrollButtonCB mCallBack = null;
		private CustomScrollButtonCB mPressReleasedCallBack = null;
		private CustomScrollButtonCB mDragOutCallBack = null;
		private float mTimer = 0.0f;
		
		private Vector3 mInputPos;
		
		private int mIndex = 0;
		private string mData;
		
		/// <summary>
		/// True from an accepted press until release or the 50-pixel cancel; it gates the release
		/// callback.
		/// </summary>
		private bool mActive = false;

		/// <summary>
		/// Last state from OnPress, so Update only measures the drag while the button is held.
		/// </summary>
		private bool buttonPressed;

		public bool selectCustomDranevik = false;

		
		public Color pressedColour;

		private Color theColor;
		
		private GameObject Background;
		
		//Unity's methods
	
		void Start()
		{
			if(selectCustomDranevik)
			{
				Background = transform.FindChild("Background").gameObject;
				theColor =  Background.GetComponent<UISprite>().color;
			}

			buttonPressed = false;

			mActive = false;
			mTimer = 0.0f;
			// Without an assigned view, the parent's UIScrollView is used.
			if (scrollView == null)
				scrollView = transform.parent.GetComponent<UIScrollView>();
		}
		
		void Update()
		{
			if (mActive && buttonPressed)
			{
				// Pressed at (100,200) with the pointer now at (130,245): the distance is about
				// 54, over 50, so the press is cancelled.
				float mag = (mInputPos - Input.mousePosition).magnitude;
				if (mag > 50.0f)
				{
					mActive = false;
					if (mDragOutCallBack != null)
					{
						mDragOutCallBack(mIndex, mData);
					}
					if(selectCustomDranevik)
					{
						Background.GetComponent<UISprite>().color = theColor;
					}
				}
			}
		}

		public void OnPress (bool isPressed)
		{
			// A release still lets go of its press while Busy, without its callback.
			if(!isPressed || !SingletonComponent<UIManager>.Instance.Busy){
				if (isPressed && SingletonComponent<UIManager>.Instance.currentlyPressedButton == null)
				{
					SingletonComponent<UIManager>.Instance.currentlyPressedButton = this.gameObject;
					mTimer = Time.realtimeSinceStartup;
					mInputPos = Input.mousePosition;
					mActive = true;
					if(mActive)
					{
						if (mCallBack != null)
						{
							mCallBack(mIndex, mData);
						}
						if(selectCustomDranevik)
						{
							Background.GetComponent<UISprite>().color = pressedColour;
						}
						SingletonComponent<Manager>.Instance.audioMan.PlaySound(ClipType.ButtonSwipeItem);
					}
				}
				else if (!isPressed && SingletonComponent<UIManager>.Instance.currentlyPressedButton == this.gameObject)
				{
					SingletonComponent<UIManager>.Instance.currentlyPressedButton = null;
					
					if(mActive)
					{
						if (mPressReleasedCallBack != null && !SingletonComponent<UIManager>.Instance.Busy)
						{
							mPressReleasedCallBack(mIndex, mData);
						}
						if(selectCustomDranevik)
						{
							Background.GetComponent<UISprite>().color = theColor;
						}
						SingletonComponent<Manager>.Instance.audioMan.PlaySound(ClipType.ButtonSwipeItem);
					}
				}
			}
			// Forwarded even while Busy or when another button holds the press, so scrolling keeps
			// working.
			if (scrollView && enabled && NGUITools.GetActive(gameObject)) 
				scrollView.Press(isPressed);
			buttonPressed = isPressed;
			
		}
		
		/// <summary>
		/// Drags pass to the scroll view; the button itself only tracks distance in Update.
		/// </summary>
		private void OnDrag (Vector2 delta) 
		{
			if (scrollView != null && NGUITools.GetActive(this)) 
				scrollView.Drag();
		}
	}
}
