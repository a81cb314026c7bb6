/*
 * Holds door textures and tint colours for other code, reached through the static Instance that
 * Awake sets and keeps across scene loads.
 */
namespace DRANEVIK
{	
	using UnityEngine;
	

	public class Doors : MonoBehaviour
	{
		[System.NonSerialized]
		public static Doors Instance;

		public Texture LeftDoorTex;
		public Texture RightDoorTex;
		public Texture BlankDoorTex;
		public Color DoorColour = new Color(1f,1f,1f,1f);
		public Color BlankDoorColour = new Color(1f,1f,1f,1f);

		/** Unity's methods **/
		private void Awake()
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);	
		}

		private void Update()
		{
		}
	}
}
