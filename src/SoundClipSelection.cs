/*
 * Holds one sound clip with its length, file name and an editable list of mouth-animation
 * segments. Setting the clip copies its length. The context-menu commands rebuild the segment
 * start times or insert a blank segment at insertWhere.
 */
using UnityEngine;

	public class SoundClipSelection : MonoBehaviour {
    	[SerializeField] private AudioClip _clip;

		public RecordScreen recordScreen;

		public DranevikMouthAnimator.AnimSegment[] customAnimation;

		public string filename;

		private float _length;

		public int insertWhere;

		public AudioClip clip {
			get { return _clip; } 
			set {
				_clip = value; 
				if(_clip != null) {
					length = _clip.length;
				}
			}
		}

		public float length {
			get { return _length; } 
			set {
				_length = value;
			}
		}
		
		void UpdateLabel() {
			if(_clip == null) {
				transform.GetChild(0).GetComponent<UILabel>().text = Localization.Get("kNone");
			} else {
				transform.GetChild(0).GetComponent<UILabel>().text = _clip.name;
			}
		}

		[ContextMenu("SetStartsOn")]
		public void SetStartsOn() {
			// Lays the segments end to end, so durations of 1 and 2 give start times of 0 and 1.
			float time = 0;
			for(int i = 0; i != customAnimation.Length; i++) {
				customAnimation[i].startsOn = time;
				time += customAnimation[i].duration;
			}
		}

		[ContextMenu("SetStartsOnAndDuration")]
		public void SetDuration() {
			float time = 0;
			// A positive endsOn overrides duration: startsOn 1 and endsOn 3 give a duration of 2,
			// and later segments follow on from there.
			for(int i = 0; i != customAnimation.Length; i++) {
				customAnimation[i].startsOn = time;
				if(customAnimation[i].endsOn > 0)
					customAnimation[i].duration = customAnimation[i].endsOn - customAnimation[i].startsOn;
				time += customAnimation[i].duration;
			}
		}

		[ContextMenu("Insert")]
		public void Insert() {
			// Copies the segments before insertWhere, puts a new segment at that index and shifts
			// the rest up by one.
			DranevikMouthAnimator.AnimSegment[] newSegments = new DranevikMouthAnimator.AnimSegment[customAnimation.Length + 1];
			for(int i = 0; i != insertWhere; i++) {
				newSegments[i] = customAnimation[i];
			}
			newSegments[insertWhere] = new DranevikMouthAnimator.AnimSegment();
			for(int i = insertWhere + 1; i != newSegments.Length; i++) {
				newSegments[i] = customAnimation[i-1];
			}
			customAnimation = newSegments;
		}
		

		void Awake() {
			if(clip != null) {
				length = clip.length;
			}
		}
	}
