/*
 * An NGUI button that passes its GameObject and Data string to one callback on press and another
 * on release, while UIManager's currentlyPressedButton lets only one button hold a press at a
 * time. PressedAnimation swaps the sprite name and colour with the stored hold values, so a press
 * and its matching release or drag-out each toggle the look once and restore it. Update fires the
 * press callback from an optional key shortcut, and selectCustomDranevik also tints a child named
 * Background.
 */
using UnityEngine;

namespace DRANEVIK
{
	/* Modified Message Box style button controller.
	 * Supports a sprite (toggled on/off on press) and a string data payload, in addition to image button functionality.
	 */
	public class CustomButton : MonoBehaviour
	{
		public bool IsEnabled
		{
			get
			{
				return mEnabled;
			}
			set
			{
				mEnabled = value;
			}
		}
		public CustomButtonCB CallBack
		{
			set
			{
				mCallBack = value;
			}
		}
		public CustomButtonCB PressReleasedCallBack
		{
			set
			{
				mPressReleasedCallBack = value;
			}
		}
		public KeyCode Shortcut
		{
			set
			{
				mShortcut = value;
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
		
		private bool mEnabled = true;
		/// <summary>
		/// When false, dragging off the button keeps it as the held press, so its release callback
		/// still fires.
		/// </summary>
		public bool dragOutDisable = true;
		
		private CustomButtonCB mCallBack = null;
		private CustomButtonCB mPressReleasedCallBack = null;
		private string mData = null;
		
		private KeyCode mShortcut;
		
		public UISprite sprite;
		public string onHoldSpriteName;
		
		public Color onHoldColour;
		
		/// <summary>
		/// Start turns the hold colour cyan and copies the current sprite name as the hold name, so
		/// presses only change colour.
		/// </summary>
		public bool cyanMe;
		public bool colourAnimate;
		
		public bool selectCustomDranevik = false;
		
		private GameObject Background;

		/// <summary>
		/// The Background sprite's starting colour, put back on release and drag-out.
		/// </summary>
		private Color theColor;
		public Color pressedColour;
		private void Start()
		{
			if(selectCustomDranevik)
			{
				Background = transform.FindChild("Background").gameObject;
				theColor =  Background.GetComponent<UISprite>().color;
			}
			if (cyanMe)
			{
				if (sprite == null)
				{
					sprite = GetComponent<UISprite>();
				}
				onHoldColour = new Color(0,1,1);
				if (sprite != null)
				{
					onHoldSpriteName = sprite.spriteName;
				}
			}
		}

		private void OnPress(bool isPressed)
		{
			// Presses are ignored while UIManager is Busy, and a second button cannot take the
			// press until the first releases or drags out. A release still lets go of its press
			// while Busy, without its callback.
			if (mEnabled && (!isPressed || !SingletonComponent<UIManager>.Instance.Busy))
			{
				// The press callback fires on press, not release; pressing while another button
				// holds the press does nothing.
				if (isPressed && SingletonComponent<UIManager>.Instance.currentlyPressedButton == null)
				{
					SingletonComponent<UIManager>.Instance.currentlyPressedButton = this.gameObject;
					PressedAnimation();
					if (mCallBack != null)
					{
						mCallBack(gameObject, mData);
					}
				
					if(selectCustomDranevik)
					{
						Background.GetComponent<UISprite>().color = pressedColour;
					}
				}
				else if(!isPressed && mEnabled && SingletonComponent<UIManager>.Instance.currentlyPressedButton == this.gameObject)
				{
					// Clearing the shared slot here lets the next button take a press.
					SingletonComponent<UIManager>.Instance.currentlyPressedButton = null;
					PressedAnimation();
					if (mPressReleasedCallBack != null && !SingletonComponent<UIManager>.Instance.Busy)
					{
						mPressReleasedCallBack(gameObject, mData);
					}
					if(selectCustomDranevik)
					{
						Background.GetComponent<UISprite>().color = theColor;
					}
				}
			}
		}

		/// <summary>
		/// Each call swaps the current values with the stored ones, so calls must come in pairs or
		/// the button stays in its hold look.
		/// </summary>
		protected virtual void PressedAnimation()
		{
			if (onHoldSpriteName != null && onHoldSpriteName != string.Empty)
			{
				if (sprite == null)
				{
					sprite = GetComponent<UISprite>();
				}
				if (sprite != null)
				{
					string temp = sprite.spriteName;
					sprite.spriteName = onHoldSpriteName;
					onHoldSpriteName = temp;

					Color tempCol = sprite.color;
					sprite.color = onHoldColour;
					onHoldColour = tempCol;
				}
				else
				{
					Debug.LogError("No sprite", this.gameObject);
				}
			}
			else if (colourAnimate)
			{
				if (sprite == null)
				{
					sprite = GetComponent<UISprite>();
				}
				Color tempCol = sprite.color;
				sprite.color = onHoldColour;
				onHoldColour = tempCol;
			}
		}

		private void Update()
		{
			// Shortcut presses go straight to the press callback, skipping currentlyPressedButton
			// and the animation.
			if (Input.GetKeyDown(mShortcut) && mEnabled && !SingletonComponent<UIManager>.Instance.Busy)
			{
				if (mCallBack != null)
				{
					mCallBack(gameObject, mData);
				}
				Debug.Log("Play button press sound");
			}
		}

		private void OnDragOut()
		{
			if (SingletonComponent<UIManager>.Instance.currentlyPressedButton == this.gameObject
				&& dragOutDisable)
			{
				SingletonComponent<UIManager>.Instance.currentlyPressedButton = null;
				PressedAnimation();
			}
			// The Background colour resets even when this button was not the one pressed.
			if(selectCustomDranevik)
			{
				Background.GetComponent<UISprite>().color = theColor;
			}
		}

		[ContextMenu("Call Callback")]
		private void CallCallback()
		{
			if (mEnabled && mCallBack != null)
			{
				mCallBack(gameObject, mData);
			}
		}

		[ContextMenu("Call Released Callback")]
		public void CallReleasedCallback()
		{
			if (mEnabled && mPressReleasedCallBack != null)
			{
				mPressReleasedCallBack(gameObject, mData);
			}
		}
	}
}
