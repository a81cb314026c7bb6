// Stands for UnityEngine.Microphone: the device hears the WAV file named by Stubs.Settings.MicrophoneWav;
// unset or missing, there is no microphone. A recording holds that sound from its start, mono.
using System.IO;
using Stubs;

namespace UnityEngine
{
	public static class Microphone
	{
		public static string[] devices
		{
			get {
				bool present = !string.IsNullOrEmpty(Settings.MicrophoneWav) && File.Exists(Settings.MicrophoneWav);
				return present ? new string[] { "Microphone" } : new string[0];
			}
		}

		/// <summary>A clip of lengthSec * frequency samples, filled from the WAV (resampled); null without a device.</summary>
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			if (devices.Length == 0) {
				Debug.LogError("Starting microphone failed: no device");
				return null;
			}
			float[] wav;
			int channels, rate;
			float[] data = new float[lengthSec * frequency];
			if (WWW.Decode(File.ReadAllBytes(Settings.MicrophoneWav), AudioType.WAV, out wav, out channels, out rate)) {
				int frames = wav.Length / channels;
				for (int i = 0; i < data.Length; i++) {
					long frame = (long)i * rate / frequency;
					if (frame >= frames)
						break;
					float sum = 0;
					for (int c = 0; c < channels; c++)
						sum += wav[frame * channels + c];
					data[i] = sum / channels;
				}
			}
			AudioClip clip = AudioClip.Create("Microphone", data.Length, 1, frequency, false);
			clip.SetData(data, 0);
			return clip;
		}

		public static void End(string deviceName)
		{
		}
	}
}
