using System;
using UnityEngine;

/// <summary>
/// Makes the face Animator on this object talk while a clip plays: a bool parameter per
/// MouthAnimation mood ("eHappy", "eAngry", "eSad") is true while talking in that mood.
/// </summary>
public class DranevikMouthAnimator : MonoBehaviour {

	/// <summary>
	/// Times in seconds of the clip at pitch 1.
	/// </summary>
	[System.Serializable]
	public class AnimSegment {
		public float startsOn;
		public float duration;
		public float endsOn;
	}

	Animator faceAnimator;
	MouthAnimation mood;
	AnimSegment[] segments;
	float pitch = 1f;
	float playTime;
	float endTime = -1f;

	void Awake() {
		faceAnimator = GetComponent<Animator>();
	}

	/// <summary>
	/// Talks for length/pitch seconds, all along or only inside the custom segments.
	/// </summary>
	public void Start(float length, float pitch, MouthAnimation mood, AnimSegment[] custom) {
		this.pitch = pitch;
		this.mood = mood;
		segments = custom;
		playTime = 0f;
		endTime = length / pitch;
		SetTalking(IsTalking());
	}

	public void End() {
		endTime = -1f;
		SetTalking(false);
	}

	void Update() {
		if(endTime < 0) {
			return;
		}
		playTime += Time.deltaTime;
		if(playTime >= endTime) {
			End();
		} else {
			SetTalking(IsTalking());
		}
	}

	bool IsTalking() {
		if(segments == null) {
			return true;
		}
		foreach(AnimSegment segment in segments) {
			if(playTime >= segment.startsOn / pitch && playTime < (segment.startsOn + segment.duration) / pitch) {
				return true;
			}
		}
		return false;
	}

	void SetTalking(bool talking) {
		foreach(MouthAnimation m in Enum.GetValues(typeof(MouthAnimation))) {
			faceAnimator.SetBool(m.ToString(), talking && m == mood);
		}
	}
}
