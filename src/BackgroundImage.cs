/*
 * Fills a UITexture behind anchorWidget with a still image or a camera feed, sized to cover the
 * widget while keeping the source's aspect ratio, so one axis may overflow. Init copies the widget
 * size and makes the texture two pixels larger, offset by -1,-1, so a one-pixel margin overlaps
 * every edge. Each public setter first stores refit, a closure that replays that same call, and
 * Update replays it whenever the widget's size changes. Set clears any rotation, flip and UV crop
 * left by an earlier camera layout.
 */
using UnityEngine;

public class BackgroundImage : MonoBehaviour 
{
	public UIWidget anchorWidget = null;

	private UITexture display = null;
	private int width = 0, height = 0;
	private float aspectRatio;
	private bool flipped = false;
	// Fits the last texture again after the widget size changes.
	private System.Action refit;

	private void Start () 
	{
		display = GetComponent<UITexture>();
		Init();
	}
	
	private void Init ()
	{
		width = anchorWidget.width;
		height = anchorWidget.height;
		aspectRatio = (float)width/height;
		display.width = width + 2;
		display.height = height + 2;
		display.transform.localPosition = new Vector3(-1f, -1f, display.transform.position.z);
	}

	private void Update ()
	{
		if (width != anchorWidget.width || height != anchorWidget.height)
		{
			Init();
			if (refit != null) refit();
		}
	}

	public void SetUserTexture(Texture2D data, int rotation)
	{
		SetDranevikTexture(data, data.width, data.height, false);
	}

	public void SetDranevikTexture (Texture2D data, int dataWidth, int dataHeight, bool matchScreen)
	{
		refit = () => SetDranevikTexture(data, dataWidth, dataHeight, matchScreen);
		Init();
		Set();
		display.mainTexture = data;
		
		if (matchScreen)
		{
			display.height = height + 2;
			display.width = width + 2;
		}
		else
		{
			float dataAspectRatio = (float)dataWidth/dataHeight;
			// A wider source matches height: a 1000x500 widget (2.0) with a 400x100 image (4.0)
			// gives a 2002x502 texture.
			if (dataAspectRatio > aspectRatio)//match height
			{
				display.height = height + 2;
				display.width = (int)(height * dataAspectRatio) + 2;
			}
			else //match width
			{
				display.width = width + 2;
				display.height = (int)(width / dataAspectRatio) + 2;
			}
		}
	}

	public void SetCameraTexture(Texture wct, Rect uvRect)
	{
		refit = () => SetCameraTexture(wct, uvRect);
		Set();
		float wctAspectRatio = (float)wct.width / wct.height;
		float anchorWidgetAspectRatio = (float)anchorWidget.width / anchorWidget.height;
		// A landscape feed is turned 90 degrees with both axes negated, so width and height swap;
		// a 500x1000 widget with a 1280x720 feed gives 0.5625 > 0.5, so the texture becomes
		// 1000x562.
		if (wctAspectRatio > 1f)
		{
			display.transform.localScale = new Vector3(-1f, -1f, 1f);
			display.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
			display.width = anchorWidget.height;
			display.height =anchorWidget.width;
			if ((1f / wctAspectRatio) > anchorWidgetAspectRatio)
			{
				display.height = (int)(display.width / wctAspectRatio);
			}
			else
			{
				display.width = (int)(display.height * wctAspectRatio);
			}
		}
		else if (wctAspectRatio > anchorWidgetAspectRatio)
		{
			display.height = anchorWidget.height;
			display.width = (int)(anchorWidget.height * wctAspectRatio);
		}
		else 
		{
			display.width = anchorWidget.width;
			display.height = (int)(anchorWidget.width / wctAspectRatio);
		}

		display.mainTexture = wct;

		display.uvRect = uvRect;
	}

	private void Set()
	{
	display.transform.localPosition = new Vector3(-1f, -1f, display.transform.position.z);
		display.transform.localScale = new Vector3(1f, 1f, 1f);
		display.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		display.uvRect = new Rect(0f, 0f, 1f, 1f);
	}
}
