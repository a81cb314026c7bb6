// Stand-in for Unity's assets and scene components that are not drawn here: TextAsset, Texture,
// Texture2D, Material, Renderer, SkinnedMeshRenderer, Mesh, BoxCollider, ParticleSystem, Camera.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] mBytes;
		/// <summary>Not in Unity (assets come from the build): lets the start make one from a file's bytes.</summary>
		public TextAsset(byte[] bytes) { mBytes = bytes ?? new byte[0]; }
		public byte[] bytes { get { return mBytes; } }
		public string text { get { return Encoding.UTF8.GetString(mBytes); } }
	}

	public class Texture : Object
	{
		static int lastId;
		readonly int nativeId = ++lastId;
		public int width { get; protected set; }
		public int height { get; protected set; }
		/// <summary>The id a native plug-in draws into (here a number unique to the texture).</summary>
		public int GetNativeTextureID() { return nativeId; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		public Vector2 mainTextureOffset;
		public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }
		public Vector4 GetVector(string propertyName) { Vector4 v; vectors.TryGetValue(propertyName, out v); return v; }
	}

	public class Renderer : Component
	{
		[SerializeField] Material mMaterial;
		/// <summary>The renderer's own material (made on first use).</summary>
		public Material material { get { return mMaterial ?? (mMaterial = new Material()); } }
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector3[] normals = new Vector3[0];

		/// <summary>Each vertex normal is the normalised sum of its triangles' area-weighted face normals.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				Vector3 face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				n[a] += face; n[b] += face; n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}

	public class BoxCollider : Component
	{
		public Vector3 size = Vector3.one;
		public Vector3 center = Vector3.zero;
	}

	public class ParticleSystem : Component
	{
		/// <summary>Seconds before emission starts.</summary>
		public float startDelay;
	}

	/// <summary>A pinhole camera at its transform, looking along its forward axis.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		/// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		/// <summary>The ray from the camera through a screen point (pixels from the bottom left).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float u = position.x / Screen.width * 2f - 1f, v = position.y / Screen.height * 2f - 1f;
			float aspect = (float)Screen.width / Screen.height;
			float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Ray(transform.position, transform.rotation * new Vector3(u * t * aspect, v * t, 1f));
		}
	}
}
