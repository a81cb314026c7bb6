/*
 * Drives a pop-up panel that slides or snaps between an on-screen and an off-screen x, and fades a
 * sibling GreyBox backdrop. Awake places it at x -1200, sets UIManager's PopUpActive and records
 * the active (x 0) and inactive (x 1200) positions. While Active holds, Update moves the panel in.
 * Once Active is cleared, directly or by an expired AddTimeOut, Update moves it out and destroys
 * its parent. The other methods fill in content by finding named children such as Message,
 * InfoIcon and the button paths under OneButton or TwoButtons.
 */
using UnityEngine;

namespace DRANEVIK
{
    public class PopUp : MonoBehaviour
    {
        public bool Active 
        {
            get { return mActive; }
            set { mActive = value; }
        }

        
        public PopUpStyle Style 
        {
            get { return mStyle; }
            set { mStyle = value; }
        }



        void Awake()
        {
            mActive = true;

            mCachedPos = transform.localPosition;
            mX = -1200.0f;
            mCachedPos.x = mX;
            transform.localPosition = mCachedPos;
            // The backdrop is found through the parent, so the pop-up must sit under a parent that
            // also holds a GreyBox with a UISprite.
            mGreySpr = transform.parent.Find("GreyBox").GetComponent<UISprite>();
            mTimeOut = 0.0f;
            SingletonComponent<UIManager>.Instance.PopUpActive = true;

            mActivePos = transform.localPosition;
            mActivePos.x = 0;

            mInActivePos = transform.localPosition;
            mInActivePos.x = 1200;
        }


        /// <summary>
        /// Moves sourceValue a fraction tendMult × deltaTime of the way to targetValue per call;
        /// with tendMult 8 at 60 frames per second that is about 13% of the remaining gap each
        /// frame.
        /// </summary>
        private void TendToValue(ref float sourceValue, float targetValue, float tendMult = 1.0f)
        {
            float tend = tendMult * Time.deltaTime;
            sourceValue = targetValue * tend + sourceValue * (1 - tend);
        }

        
        void Update()
        {
            if(mActive)
            {
                if(AnimatePosition)
                {
                    TendToValue(ref mX, 0.0f, 8.0f);
                    mCachedPos.x = mX;
                    transform.localPosition = mCachedPos;
                }
                else
                {
                    transform.localPosition = mActivePos;
                }
                
                // Backdrop alpha follows the slide: mX -1200 gives 0, -600 gives 0.225 and 0 gives
                // the full 0.45.
                if(AnimateAlpha)    mGreySpr.alpha = (1200.0f + mX) / 1200.0f * 0.45f;
                else                mGreySpr.alpha = 0.45f;
                
                // A zero mTimeOut means no timeout; a positive one counts down and, on reaching
                // zero, clears mActive so the next Update takes the closing branch.
                if(mTimeOut > 0)
                {
                    mTimeOut -= Time.deltaTime;

                    if(mTimeOut <= 0.0f)
                    {
                        mActive = false;
                    }
                }
            }
            else
            {
                if(AnimatePosition)
                {
                    TendToValue(ref mX, 1200.0f, 8.0f);
                    mCachedPos.x = mX;
                    transform.localPosition = mCachedPos;
                }
                else
                {
                    transform.localPosition = mInActivePos;
                }
                
                // Fades out as the panel leaves: mX 0 gives 0.45 and 1200 gives 0.
                if(AnimateAlpha)    mGreySpr.alpha = (1200.0f - mX) / 1200.0f * 0.45f;
                else                mGreySpr.alpha = 0.0f;
                
                // Without position animation the parent is destroyed on the first inactive frame;
                // with it, once mX is within 10 units of 1200.
                if(!AnimatePosition || mX > 1190)
                {
                    Destroy(transform.parent.gameObject);
                }
                    
                SingletonComponent<UIManager>.Instance.PopUpActive = false;
            }
        }
        
        
        /// <summary>
        /// Loads the PopUpSprite resource, parents it to the pop-up at offset with unit scale and
        /// sizes it to its sprite. spacing appends that many newlines to the Message label, e.g. 2
        /// adds two line breaks, to leave room for the sprite.
        /// </summary>
        public UISprite AddSprite(string spriteName, int spacing, Vector3 offset)
        {            
            GameObject spriteObj = Instantiate(Resources.Load("PopUpSprite", typeof(GameObject))) as GameObject;
            spriteObj.transform.parent = transform;
            spriteObj.transform.localPosition = offset;
            spriteObj.transform.localScale = Vector3.one;
            
            UISprite sprite = spriteObj.GetComponent<UISprite>();
            sprite.spriteName = spriteName;
            sprite.MakePixelPerfect();
            
            // add text spacing 
            if(spacing > 0)
            {
                string newLines = string.Empty;
                for(int i=0; i < spacing; ++i)
                {
                    newLines += "\n";
                }
                
                transform.Find("Message").GetComponent<UILabel>().text += newLines;
            }
            
            return sprite;
        }
        
        
        public GameObject AddPrefab(string prefabName, int spacing, Vector3 offset)
        {
            GameObject prefabObj = Instantiate(Resources.Load(prefabName, typeof(GameObject))) as GameObject;
            prefabObj.transform.parent = transform;
            prefabObj.transform.localPosition = offset;
            prefabObj.transform.localScale = Vector3.one;

            // add text spacing
            if(spacing > 0)
            {
                string newLines = string.Empty;
                for(int i=0; i < spacing; ++i)
                {
                    newLines += "\n";
                }
                
                transform.Find("Message").GetComponent<UILabel>().text += newLines;
            }

            return prefabObj;
        }
        
        
        /// <summary>
        /// Turns the sprite by 256 degrees per second times this frame's deltaTime, so calling it
        /// every frame gives a steady spin.
        /// </summary>
        public static void RotateSprite(UISprite spr)
        {
            Vector3 euler = spr.transform.localEulerAngles;
            euler.z -= 256.0f * Time.deltaTime;
            spr.transform.localEulerAngles = euler;
        }




        /// <summary>
        /// Covers the buttons of both layouts; SetButtonState skips any path this pop-up lacks.
        /// </summary>
        public void SetButtonsState(bool enabled)
        {
            SetButtonState("OneButton/Button1", enabled);
            SetButtonState("TwoButtons/Button1", enabled);
            SetButtonState("TwoButtons/Button2", enabled);
        }
        
        
        public void SetButtonState(string objName, bool enabled)
        {
            float enableAlpha = enabled ? 1.0f : 0.15f;
            
            Transform btnTransform = transform.Find(objName);
            if(btnTransform != null)
            {
                btnTransform.GetComponent<CustomButton>().IsEnabled = enabled;
                btnTransform.Find("Text").GetComponent<UIWidget>().alpha = enableAlpha;
            }
        }
        

        public void AddTimeOut(float duration)
        {
            mTimeOut = duration;
        }

        /// <summary>
        /// In the OneButton style buttonNo is ignored; in TwoButtons, 1 selects Button1 and any
        /// other number selects Button2; other styles change nothing.
        /// </summary>
        public void SetButtonText(int buttonNo, string text)
        {
            if(mStyle == PopUpStyle.OneButton)
            {
                transform.Find("OneButton/Button1/Text").GetComponent<UILabel>().text = text;
            }
            else if(mStyle == PopUpStyle.TwoButtons)
            {
                if(buttonNo == 1)
                {
                    transform.Find("TwoButtons/Button1/Text").GetComponent<UILabel>().text = text;
                }
                else
                {
                    transform.Find("TwoButtons/Button2/Text").GetComponent<UILabel>().text = text;
                }
            }
        }


        public void SetIcon(string iconName)
        {
            transform.Find("InfoIcon").GetComponent<UISprite>().spriteName = iconName;
        }





        Vector3 mActivePos = new Vector3();
        Vector3 mInActivePos = new Vector3();
        bool mActive;
        Vector3 mCachedPos;
        float mX;

        static bool AnimatePosition = false;

        static bool AnimateAlpha = false;
        
        UISprite mGreySpr;
        float mTimeOut;

        PopUpStyle mStyle;
    }
}
