/*
 * Shows a fading, spinning busy indicator driven by the Busy flag. Instance returns the cached
 * component, or else finds one on a GameObject named LoadingIndicator, or else creates that
 * object. Awake registers itself as the instance, keeps the object across scene loads and starts a
 * coroutine that runs once per frame for the object's life. While busy, the coroutine spins the
 * spinner, and it eases the sprite's alpha toward 1 when busy and toward 0 when not.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


namespace DRANEVIK
{
    public class LoadingIndicator : MonoBehaviour 
    {
        public bool Busy 
        {
            get { return mBusy; }
            set { mBusy = value; }
        }
        
        private static LoadingIndicator m_instance = null; 
     
        public static LoadingIndicator Instance
        {
            get
            {				
                if (null == m_instance)
                {
                    GameObject gameObject = GameObject.Find("LoadingIndicator");
                    if (gameObject)
                    {
                        m_instance = gameObject.GetComponent<LoadingIndicator>();
                    }
                    else
                    {
                        gameObject = new GameObject("LoadingIndicator");
                        m_instance = gameObject.AddComponent<LoadingIndicator>();
                    }
                }
                return m_instance;
            }
        }

        void Awake()
        {
            m_instance = this;
            
            DontDestroyOnLoad(this);
            Init();
            StartCoroutine( UpdateAnim() );
        }



        private void Init()
        {
            mBusy = false;
            mBusyAlpha = 0.0f;
            mBusyAngle = 0.0f;
        }
        
        IEnumerator UpdateAnim()
        {
            while(true)
            {
                float targetAlpha = 0.0f;

                if(Busy)
                {
                    targetAlpha = 1.0f;
                    // Turns 300 degrees per second about z; the angle keeps growing more negative
                    // and is used only as a rotation.
                    mBusyAngle -= 300.0f * Time.deltaTime;

                    if(BusySpinner != null)
                    {
                        BusySpinner.localEulerAngles = new Vector3(0.0f, 0.0f, mBusyAngle);
                    }
                    else
                    {
                        Debug.LogError("No busy spinner");
                    }
                    
                }

                // Moves alpha a fraction of the remaining gap each frame: at 60 frames per second
                // tend is about 0.067, so from 0 alpha reaches about 0.067 after one busy frame.
                float tend =  Time.deltaTime * 4.0f;
                mBusyAlpha = targetAlpha * tend + mBusyAlpha * (1 - tend);

                if(BusySprite != null)
                {
                    BusySprite.alpha = mBusyAlpha;
                }
                else
                {
                    Debug.LogError("No busy sprite");
                }

                yield return null;
            }
        }

        
        public UISprite BusySprite;
        public Transform BusySpinner;

        
        private float mBusyAngle;
        private float mBusyAlpha;
        public bool mBusy;
    }
}
