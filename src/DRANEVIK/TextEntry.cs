/*
 * Adds a moving cursor to an NGUI UIInput. Start hooks the input's change and submit events. Each
 * change records the text, tracks blankness and moves the cursor just past the printed text.
 * Update treats losing focus as a submit, which hides the cursor and records the final value.
 */
using UnityEngine;


namespace DRANEVIK
{
	public class TextEntry : MonoBehaviour
	{
        public bool Blank
        {
            get { return mBlank; }
        }

        void Start()
        {
            mCursor = transform.Find("Cursor");
            mCursor.gameObject.SetActive(false);
            
            mInput = GetComponent<UIInput>();
            EventDelegate.Add(mInput.onChange, TextOnChange);
            EventDelegate.Add(mInput.onSubmit, TextOnSubmit);

            mCursorPos = mCursor.localPosition;

            mActive = false;

            mBlank = true;
        }
        
        void TextOnChange()
        {
            mInputText = mInput.value;

            // Blankness is taken from the input value, not from the label, which shows the
            // default text when the value is empty.
            bool isEmpty = mInput.value.Length == 0;
            mBlank = isEmpty;
            mCursor.gameObject.SetActive(!isEmpty);
            

            // UpdateNGUIText loads the label's font settings into NGUIText, which
            // CalculatePrintedSize measures with; with a 6-unit gap, 120 units of text puts the
            // cursor at x 126.
            TextLabel.UpdateNGUIText();
            mCursorPos.x = NGUIText.CalculatePrintedSize(TextLabel.text).x + 6;

            mCursor.localPosition = mCursorPos;
        }

        void Update()
        {
            if(mActive)
            {
                if(!mInput.isSelected)
                {
                    mActive = false;
                    TextOnSubmit();
                }
            }
            else
            {
                if(mInput.isSelected)
                {
                    mActive = true;
                }
            }
        }

        public void TextOnSubmit()
        {
            mInputText = mInput.value;
            mCursor.gameObject.SetActive(false);
            mActive = false;
        }

        /// <summary>
        /// A press shows the cursor even before any text is typed.
        /// </summary>
        void OnPress(bool isPressed)
        {
            if(isPressed)
            {
                mCursor.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Returns the value stored at the last change or submit, empty before either.
        /// </summary>
        public string GetInputText()
        {
            return mInputText;
        }


        [SerializeField]
        UILabel TextLabel;
        
        Transform mCursor;
        UIInput mInput;
        Vector3 mCursorPos;

        string mInputText = string.Empty;

        bool mBlank;

        bool mActive;
    }
}
