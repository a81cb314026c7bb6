// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIGrid):
// the values the app sets and reads are kept; nothing is drawn or laid out.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	/// <summary>One edge's anchor; nothing is laid out by the stand-in, so it keeps nothing.</summary>
	public class AnchorPoint
	{
		public void SetVertical(Transform parent, float localPos)
		{
		}
	}

	public AnchorPoint topAnchor = new AnchorPoint();

	public void ResetAndUpdateAnchors()
	{
	}
}

public class UIWidget : UIRect
{
	public int width = 100;
	public int height = 100;
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	public int fontSize = 16;
	[SerializeField] string mText = string.Empty;

	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; }
	}

	/// <summary>Hands this label's font settings to NGUIText for the next measurement.</summary>
	public void UpdateNGUIText()
	{
		NGUIText.fontSize = fontSize;
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
	float mFill = 1f;

	public float fillAmount
	{
		get { return mFill; }
		set { mFill = Mathf.Clamp01(value); }
	}

	/// <summary>Snaps the widget onto whole pixels (there is no atlas to take a size from).</summary>
	public void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIPanel : UIRect
{
	public int depth;
}

public class UIGrid : MonoBehaviour
{
}
