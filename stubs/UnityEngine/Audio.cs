// Stand-in for Unity's audio: AudioClip holds float samples (interleaved channels); AudioSource plays
// nothing aloud but logs what it plays, how long it lasts and at which pitch.

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float[] data = new float[0];
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		/// <summary>Seconds.</summary>
		public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }

		AudioClip() { }

		/// <summary>A silent clip of lengthSamples frames per channel.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			clip.data = new float[lengthSamples * channels];
			return clip;
		}

		/// <summary>Copies samples out from frame offsetSamples (as many as fit in data, wrapping as Unity does).</summary>
		public bool GetData(float[] data, int offsetSamples)
		{
			if (this.data.Length == 0) return false;
			for (int i = 0; i < data.Length; i++) data[i] = this.data[(offsetSamples * channels + i) % this.data.Length];
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			if (this.data.Length == 0) return false;
			for (int i = 0; i < data.Length; i++) this.data[(offsetSamples * channels + i) % this.data.Length] = data[i];
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;

		public void Play()
		{
			if (clip == null) return;
			Debug.Log("AudioSource plays " + clip.name + " (" + clip.length.ToString("0.00") + " s, pitch " + pitch + ")");
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null) Debug.Log("AudioSource plays one shot " + clip.name + " (" + clip.length.ToString("0.00") + " s, pitch " + pitch + ")");
		}
	}
}
