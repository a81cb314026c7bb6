/*
 * Turns the positions of control transforms into texture frame offsets for the face parts each
 * frame. For each pair where both the control and the target object are assigned, the control's
 * local x is multiplied by -100 and truncated to an integer level, and each level shifts the
 * offset by 0.125. Eyes and mouth pass this offset as the material's "_FrameOffset" vector, while
 * eyebrows shift mainTextureOffset.
 */
using UnityEngine;

namespace DRANEVIK {
	public class FaceAnimCTRL : MonoBehaviour {

		public Transform LeftEye_Anim_CTRL;
		public Transform LeftEyeBrow_Anim_CTRL;
		public Transform Mouth_Anim_CTRL;
		public Transform RightEye_Anim_CTRL;
		public Transform RightEyeBrow_Anim_CTRL;
	

		public GameObject EyeLeft_Obj;
		public GameObject EyebrowLeft_Obj;
		public GameObject Mouth_Obj;
		public GameObject EyeRight_Obj;
		public GameObject EyebrowRight_Obj;

		void Start () {
	
		}

		void Awake () {
			// Keeps this object alive across scene loads.
			DontDestroyOnLoad(this);
		}

		// Update is called once per frame
		void Update () {
			if (LeftEye_Anim_CTRL != null && EyeLeft_Obj != null) {
				// Example: local x -0.03 gives level 3 and an offset of 0.375; the cast truncates
				// toward zero, so a product just below a whole number drops to the lower level.
				int level = (int)(LeftEye_Anim_CTRL.localPosition.x * -100);
				EyeLeft_Obj.renderer.material.SetVector("_FrameOffset", new Vector4 (level * 0.125f, 0.0f, 0.0f,0.0f)); 
			}

			if (LeftEyeBrow_Anim_CTRL != null && EyebrowLeft_Obj != null) {
				int level = (int)(LeftEyeBrow_Anim_CTRL.localPosition.x  * -100);
				EyebrowLeft_Obj.renderer.material.mainTextureOffset = new Vector2 (level * 0.125f, 0.0f); 
			}
	
			if (Mouth_Anim_CTRL != null && Mouth_Obj != null) {
				int level = (int)(Mouth_Anim_CTRL.localPosition.x * -100);
				Mouth_Obj.renderer.material.SetVector("_FrameOffset", new Vector4 (level * 0.125f, 0.0f, 0.0f,0.0f)); 
			}
	
			if (RightEye_Anim_CTRL != null && EyeRight_Obj != null) {
				int level = (int)(RightEye_Anim_CTRL.localPosition.x * -100);
				EyeRight_Obj.renderer.material.SetVector("_FrameOffset", new Vector4 (level * 0.125f, 0.0f, 0.0f,0.0f)); 
			}
	
			if (RightEyeBrow_Anim_CTRL != null && EyebrowRight_Obj != null) {
				int level = (int)(RightEyeBrow_Anim_CTRL.localPosition.x * -100);
				EyebrowRight_Obj.renderer.material.mainTextureOffset = new Vector2 (level * 0.125f, 0.0f); 
			}

		}
	}
}
