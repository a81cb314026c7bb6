// The screen as text (the `show` command): the active objects with their labels' texts, sprite names,
// colours and alpha, textures, slider and field values, the avatar, the ad banner and the pop-ups.
using System.Globalization;
using System.Reflection;
using System.Text;
using DRANEVIK;
using UnityEngine;

namespace Host
{
	public static class Show
	{
		/// <summary>The tree under root, or every scene root with the banner state first.</summary>
		public static string Screen(GameObject root)
		{
			StringBuilder sb = new StringBuilder();
			if (root != null)
			{
				Tree(sb, root.transform, 0);
				return sb.ToString();
			}
			// bannerView is a non-public static field of SelectionIterator, read by reflection.
			// When the field is missing or holds no BannerView, the banner reads as hidden.
			FieldInfo banner = typeof(SelectionIterator).GetField("bannerView", BindingFlags.NonPublic | BindingFlags.Static);
			GoogleMobileAds.Api.BannerView view = banner == null ? null : banner.GetValue(null) as GoogleMobileAds.Api.BannerView;
			sb.AppendLine("Ad banner: " + (view != null && view.IsVisible ? "shown" : "hidden"));
			// FindObjectsOfType returns only active objects, so inactive roots such as Prefabs are
			// left out; of the rest, only roots start a tree.
			foreach (Transform t in (Transform[])Object.FindObjectsOfType(typeof(Transform)))
				if (t.parent == null) Tree(sb, t, 0);
			return sb.ToString();
		}

		static void Tree(StringBuilder sb, Transform t, int depth)
		{
			string hidden = Own(t.gameObject);
			sb.Append(' ', depth * 2).Append(t.name).Append(hidden != null ? " (hidden: " + hidden + ")" : Details(t.gameObject)).AppendLine();
			// A hidden object prints its reason in place of details, and its subtree is skipped.
			// Below a Model the rig bones are skipped too, since Avatar already sums the model up.
			if (hidden != null || t.GetComponent<Model>() != null) return;
			foreach (Transform child in t)
				if (child.gameObject.activeSelf) Tree(sb, child, depth + 1);
		}

		/// <summary>Why a player can't see or touch go, or null: inactive, on the off layer or under a disabled panel.</summary>
		public static string Hidden(GameObject go)
		{
			if (!go.activeInHierarchy) return "inactive";
			// Tree reports only an object's own reason, but this walks up the parents, so a child
			// of a disabled panel reports "panel disabled".
			for (Transform t = go.transform; t != null; t = t.parent)
				if (Own(t.gameObject) != null) return Own(t.gameObject);
			return null;
		}

		static string Own(GameObject go)
		{
			// NameToLayer gives −1 for an undefined layer, which no object's layer equals, so in
			// that case nothing counts as off layer.
			if (go.layer == LayerMask.NameToLayer(Scene.OffLayer)) return "off layer";
			UIPanel panel = go.GetComponent<UIPanel>();
			return panel != null && !panel.enabled ? "panel disabled" : null;
		}

		public static bool Under(Transform t, Transform root)
		{
			for (; t != null; t = t.parent) if (t == root) return true;
			return false;
		}

		static string Details(GameObject go)
		{
			StringBuilder sb = new StringBuilder();
			UILabel label = go.GetComponent<UILabel>();
			if (label != null) sb.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
			UISprite sprite = go.GetComponent<UISprite>();
			if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) sb.Append(" sprite=").Append(sprite.spriteName);
			if (sprite != null && sprite.fillAmount < 1f) sb.Append(" fill=").Append(F(sprite.fillAmount));
			UITexture texture = go.GetComponent<UITexture>();
			if (texture != null && texture.mainTexture != null)
				sb.Append(" texture=").Append(texture.mainTexture.name == "" ? "(picture)" : texture.mainTexture.name).Append(' ').Append(texture.width).Append('x').Append(texture.height);
			UIWidget widget = go.GetComponent<UIWidget>();
			if (widget != null)
			{
				Color c = widget.color;
				// White is left out and alpha appears only below 1, so a plain widget adds
				// nothing.
				if (c.r != 1f || c.g != 1f || c.b != 1f) sb.Append(" colour=").Append(Colour(c));
				if (c.a < 1f) sb.Append(" alpha=").Append(F(c.a));
			}
			UISlider slider = go.GetComponent<UISlider>();
			if (slider != null) sb.Append(" value=").Append(F(slider.value));
			UIInput input = go.GetComponent<UIInput>();
			if (input != null) sb.Append(" value=\"").Append(input.value).Append('"');
			Camera camera = go.GetComponent<Camera>();
			if (camera != null) sb.Append(" at ").Append(V(go.transform.position));
			Model model = go.GetComponent<Model>();
			if (model != null) sb.Append(Avatar(model));
			return sb.ToString();
		}

		/// <summary>The avatar: sex, place, turn and scale, what its animators play, its prop.</summary>
		static string Avatar(Model model)
		{
			Transform t = model.transform;
			StringBuilder sb = new StringBuilder();
			sb.Append(" model=").Append(model.sex).Append(" at ").Append(V(t.localPosition))
				.Append(" turn=").Append(F(t.localEulerAngles.y)).Append(" scale=").Append(F(t.localScale.x));
			Animator body = model.animator, face = model.faceAnimator;
			if (body != null && body.runtimeAnimatorController != null) sb.Append(" controller=").Append(body.runtimeAnimatorController.name);
			foreach (Animator a in new[] { body, face })
				if (a != null)
					foreach (string p in new[] { "IsActive", "IsListening", "eHappy", "eAngry", "eSad" })
						if (a.GetBool(p)) sb.Append(' ').Append(a == body ? "body." : "face.").Append(p);
			// Includes inactive particle systems, so a prop whose particles are switched off still
			// prints, marked "off".
			foreach (ParticleSystem ps in model.GetComponentsInChildren<ParticleSystem>(true))
				sb.Append(" prop=").Append(ps.transform.parent.name).Append(" particles ").Append(ps.gameObject.activeSelf ? "on" : "off");
			return sb.ToString();
		}

		/// <summary>One line for a pop-up: title, message and buttons.</summary>
		public static string PopUpLine(PopUp p)
		{
			StringBuilder sb = new StringBuilder(Text(p.transform, "Title") + ": " + Text(p.transform, "Message"));
			foreach (CustomButton b in p.GetComponentsInChildren<CustomButton>())
				sb.Append(" [").Append(b.name).Append(": ").Append(Text(b.transform, "Text")).Append(']');
			// Newlines in titles, messages or button texts become spaces, so each pop-up stays on
			// one line.
			return sb.ToString().Replace("\n", " ");
		}

		public static string Text(Transform t, string child)
		{
			Transform c = t.Find(child);
			UILabel label = c == null ? null : c.GetComponent<UILabel>();
			return label == null ? "" : label.text;
		}

		static string Colour(Color c)
		{
			if (c.r == 0f && c.g == 1f && c.b == 1f) return "cyan";
			if (c.r == 1f && c.g == 0f && c.b == 0f) return "red";
			// Equal channels print as grey: 0.5 gives "grey" and 0.3 gives "grey0.3". Only exact
			// cyan and red get names.
			if (c.r == c.g && c.g == c.b) return c.r == 0.5f ? "grey" : "grey" + F(c.r);
			return "(" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ")";
		}

		/// <summary>
		/// Up to two decimals in the invariant culture: 2 prints "2" and 0.333 prints "0.33".
		/// </summary>
		static string F(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
		static string V(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")"; }
	}
}
