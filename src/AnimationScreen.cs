/*
 * Drives an animation-picking screen: a scroll list of icon buttons chooses which animation the
 * provider plays on the model, and touch gestures move, rotate and scale the model while this
 * screen is current. Start wires every scroll button to the selection, release and drag-out
 * callbacks, then restores the last saved choice from PlayerPrefs. A button's highlight moves in
 * SelectionCallback, but the animation is only applied, logged, persisted and marked as modified
 * on a release with the same index, with currentSelection carrying that index between the calls.
 * The shared animation name also gates the gestures: "Talk_Selfie" turns the camera anchor on and
 * makes every gesture handler return early.
 */
using DRANEVIK;
using UnityEngine;

public class AnimationScreen : SubScreen
{
    #region Public Members
    public AnimationProvider animationProvider;
    public UIPanel scrollPanel;
    public UIScrollView scrollView;

    /// <summary>
    /// Tint for the highlighted button; the unselected tint is not set here but read from the first
    /// button's sprite in Start.
    /// </summary>
    public Color selectedColour;
    
    public CustomButton resetButton;

    /// <summary>
    /// Per-axis multipliers from a drag's DeltaMove to a position change; the result is then
    /// clamped by the minX, maxX, minY and maxY fields.
    /// </summary>
    public Vector2 dragSensitivity;

    public float twistSensitivity;
    public float pinchSensitivity;

    /// <summary>
    /// Bounds on the model's uniform scale, applied after each pinch step.
    /// </summary>
    public float minZoom;
    public float maxZoom;

    public float minX;
    public float minY;

    public float maxX;
    public float maxY;

    public GameObject dragSurface;
    #endregion

    #region Private Members
    private Color unselectedColour;
    /// <summary>
    /// Static, so the current animation name is shared by every instance and read by the gesture
    /// handlers to lock the model while "Talk_Selfie" is active.
    /// </summary>
    public static string animationSelectedString = "Default";
    /// <summary>
    /// Index of the highlighted button; it starts at 0, matching the first button highlighted in
    /// Start.
    /// </summary>
    private int currentSelection;

    /// <summary>
    /// Starts at the enum's default value, so a first sex-change event carrying that value leaves
    /// the icons untouched.
    /// </summary>
    private Sex lastSex;
    #endregion

    #region Unity Methods
        void Start()
        {
            base.Start();

            DranevikSelector.dranevikSexChangedEvent += DranevikSexChanged;
            DranevikSelector.dranevikChangedEvent += DranevikChanged;

            // Select first button
            var sc = scrollView.transform.GetChild(0).GetComponent<UISprite>();
            // Captures the first button's original tint before recolouring it; deselected buttons
            // are set back to this colour.
            unselectedColour = sc.color;
            sc.color = selectedColour;

            ResetScrollView(scrollView);

            // Setup Scroll view buttons
            for(int i = 0; i != scrollView.transform.childCount; ++i)
            {
                Transform trans = scrollView.transform.GetChild(i);
                CustomScrollButton button = trans.GetComponent<CustomScrollButton>();
                button.CallBack = SelectionCallback;
                button.PressReleasedCallBack = ReleasedSelectionCallback;
                button.DragOutCallBack = OnDragOut;
                // Index and Data are handed back to the callbacks, so each button reports its
                // child position and its icon's texture name, which the selfie check and the
                // analytics event use.
                button.Index = i;

                // Set data to name of icon texture object
                UITexture tex = trans.GetChild(0).GetComponent<UITexture>();
                button.Data = tex.mainTexture.name;
            }

            resetButton.PressReleasedCallBack = ResetCallback;

            // Replaces the global drag-start handler so OnDragged can tell which object a drag
            // began on.
            UICamera.onDragStart = GlobalDragStarted;

            // Index 0 needs no restore because the first button is already highlighted above.
            int index = PlayerPrefs.GetInt("Animation", 0);

            if(index != 0)
            {
                string name;
                // A saved index past the last child makes GetChild throw, in which case the first
                // button is used instead.
                try
                {
                    name = scrollView.transform.GetChild(index).GetChild(0).GetComponent<UITexture>().mainTexture.name;
                } catch(System.Exception)
                {
                    index = 0;
                    name = scrollView.transform.GetChild(index).GetChild(0).GetComponent<UITexture>().mainTexture.name;
                }

                // The highlight and the selfie lock are restored here; the stored animation is not
                // re-applied through the provider on startup.
                SelectionCallback(index, name);
                animationSelectedString = name;

                // Same camera-anchor rule as on release, so a restored "Talk_Selfie" choice comes
                // back with the anchor on.
                if (name == "Talk_Selfie") {
                    CameraAnchor.instance.TurnOn();
                }
                else {
                    CameraAnchor.instance.TurnOff();
                }
            }
        }

        void OnDestroy()
        {
            DranevikSelector.dranevikSexChangedEvent -= DranevikSexChanged;
            DranevikSelector.dranevikChangedEvent -= DranevikChanged;
        }

        public void SelectionCallback(int index, string data)
        {
            // Moves the highlight only; the animation itself is applied in
            // ReleasedSelectionCallback.
            scrollView.transform.GetChild(currentSelection).GetComponent<UISprite>().color = unselectedColour;

            currentSelection = index;
            scrollView.transform.GetChild(currentSelection).GetComponent<UISprite>().color = selectedColour;
        }

        public void ReleasedSelectionCallback(int index, string data)
        {
            // The animation is applied only when release lands on the button that was last
            // pressed, which keeps its highlight; otherwise the highlight is simply cleared.
            if(currentSelection == index)
            {
                currentSelection = index;
        
                animationProvider.SelectAnimation(currentSelection);

                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AnimationScreen:Set:" + data);
    
                animationSelectedString = data;
                videoApp.DataModified();
                // Saved under the same key that Start reads back.
                PlayerPrefs.SetInt("Animation", index);

                if (data == "Talk_Selfie") {
                    CameraAnchor.instance.TurnOn();
                }
                else {
                    CameraAnchor.instance.TurnOff();
                }
            }
            else
            {
                scrollView.transform.GetChild(currentSelection).GetComponent<UISprite>().color = unselectedColour;
            }
        }

        public void OnDragOut(int index, string data)
        {
            // Records the dragged-out button as current but clears its highlight; a later release
            // on the same index still matches, while a release on any other button only clears
            // this one again.
            currentSelection = index;
            scrollView.transform.GetChild(currentSelection).GetComponent<UISprite>().color = unselectedColour;
        }

        void DranevikSexChanged(Sex sex)
        {
            // Skips repeats so the icons are not reloaded when the sex is unchanged.
            if(lastSex == sex)
            {
                return;
            }

            lastSex = sex;

            // Setup Scroll view buttons
            for(int i = 0; i != scrollView.transform.childCount; ++i)
            {
                Transform trans = scrollView.transform.GetChild(i);
                UITexture tex = trans.GetChild(0).GetComponent<UITexture>();
                // Only the textures change; each button's Data keeps the name set in Start.
                tex.mainTexture = animationProvider.GetIcon(i, sex);
            }
        }
        void DranevikChanged()
        {
            // Re-applies the animation at currentSelection whenever the character-change event
            // fires.
            animationProvider.SelectAnimation(currentSelection);
        }

        protected override void OnEnter()
        {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AnimationScreen:Opened");
                
            // Puts the scroll panel on videoApp's on layer while the screen is active; OnExit
            // moves it back to the off layer.
            scrollPanel.gameObject.layer = videoApp.onLayerValue;
        }

        protected override void OnExit()
        {
            scrollPanel.gameObject.layer = videoApp.offLayerValue;
        }

        #region Global Gestures
	    GameObject dragging = null;
	    public void GlobalDragStarted(GameObject dragged)
	    {
		    dragging = dragged;
	    }
       // Used for Dragging Character around
        public void OnDragged(DragGesture gesture)
        {
            if (animationSelectedString == "Talk_Selfie") {
                return;
            }

            // Moves the model only when the drag began on dragSurface, so drags that started on
            // any other object are ignored.
            if(dragging == dragSurface && Model.Instance !=null && IsCurrent)
            {
                Vector2 pos = Model.Instance.transform.position;

                pos.x += gesture.DeltaMove.x * dragSensitivity.x;
                pos.y += gesture.DeltaMove.y * dragSensitivity.y;

                // Example: with dragSensitivity.x 0.01, a DeltaMove.x of 50 adds 0.5 to x before
                // it is clamped into minX..maxX.
                pos.x = Mathf.Clamp(pos.x, minX, maxX);
                pos.y = Mathf.Clamp(pos.y, minY, maxY);

                // z is set to 0, so a drag also puts the model on that plane.
                Model.Instance.transform.position = new Vector3(pos.x, pos.y, 0);
            }
        }

        // Used for Rotating Character
        public void OnTwist(TwistGesture gesture)
        {
            if (animationSelectedString == "Talk_Selfie") {
                return;
            }

            if(Model.Instance != null && IsCurrent)
            {
                Rotate(gesture.DeltaRotation);
            }
        }

        // Used for Scaling Character
        public void OnPinch(PinchGesture gesture)
        {
            if (animationSelectedString == "Talk_Selfie") {
                return;
            }

            if(Model.Instance != null && IsCurrent)
            {
                Zoom(gesture);
            }
        }
        #endregion

        #region Private Methods
        void Rotate(float value)
        {
            // Rotate with an axis and angle works in the model's own space, so this spins it about
            // its local up axis.
            Model.Instance.transform.Rotate(Vector3.up, value * twistSensitivity);
        }

        void Zoom(PinchGesture gesture)
        {
            if (animationSelectedString == "Talk_Selfie") {
                return;
            }

            // Scale change for this step; x alone is read as the current scale, since the code
            // sets all three axes to the same value.
            float delta = gesture.Delta * pinchSensitivity;

            float currentScale = Model.Instance.transform.localScale.x;

            // Adjust y pos based on the scale
            // If we want scaling to move towards gesture focal point then work out old focal point in object space
            // After scaling, reposition so the object space focal point is now overlapping the gesture focal point.
            float dist;

            // Setup ray
            Ray ray = Camera.main.ScreenPointToRay(gesture.Position);

            // Setup plane
            Plane plane = new Plane(Vector3.forward, Model.Instance.transform.localPosition);

            // Get collision ray with plane
            plane.Raycast(ray, out dist);

            // Declare focal point in world space
            Vector3 focalPointWorld = ray.GetPoint(dist);

            // Work out focal point in object space relative to current scale
            float difference = focalPointWorld.y - Model.Instance.transform.localPosition.y;
            // Example: model y 1, scale 2, focal y 3 give difference 2 and object offset 1; if the
            // pinch raises the scale to 3, newPos.y = 3 - 1 * 3 = 0, so that point stays at y 3.
            float oldFocalPointObject = difference * (1.0f /currentScale);

            // Set TM to wolrd space
            Model.Instance.transform.localScale = Vector3.one;

            currentScale += delta;
    
            currentScale = Mathf.Clamp(currentScale, minZoom, maxZoom);

            Model.Instance.transform.localScale = new Vector3(currentScale, currentScale, currentScale);

            // Work out new Focal point and position to that
            Vector3 newPos = Model.Instance.transform.localPosition;
            // Only y is moved toward the focal point; x and z keep their current values.
            newPos.y = focalPointWorld.y - (oldFocalPointObject * currentScale);
            Model.Instance.transform.localPosition = newPos;
        }
        #endregion

        #region Buttons
        public void ResetCallback (GameObject obj, string data)
        {
            if(Model.Instance != null)
            {
                // Resets position, rotation and scale together, undoing every drag, twist and
                // pinch.
                Model.Instance.transform.localPosition = Vector3.zero;
                Model.Instance.transform.localRotation = Quaternion.identity;
                Model.Instance.transform.localScale = Vector3.one;
            }
        }
        #endregion
#endregion

        void Update()
        {
        }
}
