namespace DRANEVIK
{
	using UnityEngine;


	/* Plays the UI sounds and the sound clips the Record screen previews.
	 */
	public class AudioManager : SingletonComponent<AudioManager>
	{
		/// <summary>
		/// One clip per ClipType, in that order, set in the scene; a type without a clip plays
		/// nothing.
		/// </summary>
		public AudioClip[] Clips;

		public void PlaySound(ClipType type)
		{
			int i = (int)type;
			if (Clips != null && i < Clips.Length && Clips[i] != null)
			{
				Source.PlayOneShot(Clips[i]);
			}
		}

		/// <summary>
		/// Plays the clip at that pitch, stopping whatever clip played before.
		/// </summary>
		public void PlaySound(AudioClip clip, float pitch)
		{
			Source.clip = clip;
			Source.pitch = pitch;
			Source.Play();
		}

		/// <summary>
		/// The singleton may be created on demand, so the AudioSource is added when missing.
		/// </summary>
		private AudioSource Source
		{
			get
			{
				if (mSource == null)
				{
					mSource = GetComponent<AudioSource>();
					if (mSource == null)
					{
						mSource = gameObject.AddComponent<AudioSource>();
					}
				}
				return mSource;
			}
		}

		private AudioSource mSource;
	}
}
