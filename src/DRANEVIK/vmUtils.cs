/*
 * Holds shared colour constants and small static helpers: one finds a component on a GameObject or
 * its nearest ancestor, two ease a float or Vector3 toward a target in proportion to frame time,
 * and one returns a frame delta capped at 0.016666 seconds. None of the members keeps state
 * between calls.
 */
using UnityEngine;

namespace DRANEVIK {
	public static class vmUtils {		// class I use for random things that don't really have anywhere else to go - static so it can be accessed anywhere
		public static Color vmColorPurple = new Color(0.682f, 0.376f, 0.808f);
		public static Color vmColorLightBlue = new Color(0.376f, 0.784f, 0.808f);
		public static Color vmColorDarkGrey = new Color(0.2f, 0.2f, 0.2f);

		//The 7 renbow colours!!
		public static Color vmColorRed = new Color(0.808f, 0f, 0.047f);
		public static Color vmColorOrange = new Color(0.859f, 0.471f, 0.012f);
		public static Color vmColorYellow = new Color(0.875f, 0.741f, 0.008f);
		public static Color vmColorGreen = new Color(0.024f, 0.545f, 0.196f);
		public static Color vmColorBlue = new Color(0.086f, 0.447f, 0.780f);
		public static Color vmColorIndigo = new Color(0.600f, 0.063f, 0.757f);
		public static Color vmColorViolet = new Color(0.843f, 0.059f, 0.557f);


		public static Color vmColorDarkBlue = new Color(0.2f, 0.29f, 0.37f);

		public static Color vmColorLightGrey = new Color(0.6f, 0.6f, 0.6f);


		// Goes through all the gameObject's parents and gets their component. If none, then continue
		public static T FindInParents<T>( GameObject go ) where T : Component
		{
			if( go == null )
				return null;
			
			// The object itself is checked before any ancestor, so a component on go wins over one
			// on a parent. The loop stops at the first ancestor holding T and yields null once it
			// passes the root.
			var comp = go.GetComponent<T>();
			
			if( comp == null && go.transform.parent != null)
			{
				Transform theParent = go.transform.parent;
				while( theParent != null)
				{
					comp = theParent.gameObject.GetComponent<T>();
					if(comp != null)
					{
						break;
					}
					theParent = theParent.parent;
				}
			}
			
			return comp;
		}


		public static void TendToValue(ref float sourceValue, float targetValue, float tendMult = 1){
			// Each call moves sourceValue by the fraction tendMult*deltaTime of the remaining gap.
			// For example, tendMult 5 and deltaTime 0.02 give 0.1, so 0 tending to 10 becomes 1,
			// then 1.9 on the next frame.
			float lerpSpeed = tendMult*Time.deltaTime;
			sourceValue = targetValue*lerpSpeed + sourceValue*(1-lerpSpeed);
		}
		public static void TendToVector(ref Vector3 sourceValue, Vector3 targetValue, float tendMult = 1){
			float lerpSpeed = tendMult*Time.deltaTime;
			float lerpRemain = (1-lerpSpeed);
			sourceValue.x = targetValue.x*lerpSpeed + sourceValue.x*lerpRemain;
			sourceValue.y = targetValue.y*lerpSpeed + sourceValue.y*lerpRemain;
			sourceValue.z = targetValue.z*lerpSpeed + sourceValue.z*lerpRemain;
		}

        public static float TimeDelta()
        {
            // A 0.05 second frame returns 0.016666, so callers never step by more than that even
            // when frames run long.
            return Mathf.Min(Time.deltaTime, 0.016666f);
        }
	}
}
