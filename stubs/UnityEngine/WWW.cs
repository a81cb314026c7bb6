// Stands for UnityEngine.WWW (file:// downloads only) and AudioType: the download ends as it is made, and
// GetAudioClip decodes WAV and AIFF (NAudio.Core), MP3 (NLayer) and OGG Vorbis (NVorbis) into a clip.
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;

namespace UnityEngine
{
	public enum AudioType
	{
		UNKNOWN,
		AIFF,
		MPEG,
		OGGVORBIS,
		WAV
	}

	public class WWW
	{
		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public int size { get { return bytes == null ? 0 : bytes.Length; } }
		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : null;
			if (path == null)
				error = "Unsupported URL";
			else if (!File.Exists(path))
				error = "Couldn't open file " + path;
			else
				bytes = File.ReadAllBytes(path);
		}

		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			return GetAudioClip(threeD, stream, AudioType.UNKNOWN);
		}

		/// <summary>The decoded clip, or null when the bytes are not audio of that type.</summary>
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			float[] data;
			int channels, frequency;
			if (bytes == null || !Decode(bytes, audioType, out data, out channels, out frequency))
				return null;
			AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(url), data.Length / channels, channels, frequency, stream);
			clip.SetData(data, 0);
			return clip;
		}

		/// <summary>Tells the format from the first bytes, as an untyped download does.</summary>
		internal static AudioType Sniff(byte[] b)
		{
			if (b.Length < 4)
				return AudioType.UNKNOWN;
			string tag = System.Text.Encoding.ASCII.GetString(b, 0, 4);
			if (tag == "RIFF")
				return AudioType.WAV;
			if (tag == "FORM")
				return AudioType.AIFF;
			if (tag == "OggS")
				return AudioType.OGGVORBIS;
			if (tag.StartsWith("ID3") || (b[0] == 0xFF && (b[1] & 0xE0) == 0xE0))
				return AudioType.MPEG;
			return AudioType.UNKNOWN;
		}

		/// <summary>Interleaved samples in -1..1; false when the data does not decode as that type.</summary>
		internal static bool Decode(byte[] b, AudioType type, out float[] data, out int channels, out int frequency)
		{
			data = null;
			channels = frequency = 0;
			if (type == AudioType.UNKNOWN)
				type = Sniff(b);
			var samples = new List<float>();
			float[] buffer = new float[8192];
			int n;
			try {
				using (var stream = new MemoryStream(b)) {
					if (type == AudioType.WAV || type == AudioType.AIFF) {
						WaveStream reader = type == AudioType.WAV ? (WaveStream)new WaveFileReader(stream) : new AiffFileReader(stream);
						using (reader) {
							channels = reader.WaveFormat.Channels;
							frequency = reader.WaveFormat.SampleRate;
							ISampleProvider provider = reader.ToSampleProvider();
							while ((n = provider.Read(buffer, 0, buffer.Length)) > 0)
								samples.AddRange(new ArraySegment<float>(buffer, 0, n));
						}
					} else if (type == AudioType.MPEG) {
						if (Sniff(b) != AudioType.MPEG)
							return false;
						using (var mpeg = new NLayer.MpegFile(stream)) {
							channels = mpeg.Channels;
							frequency = mpeg.SampleRate;
							while ((n = mpeg.ReadSamples(buffer, 0, buffer.Length)) > 0)
								samples.AddRange(new ArraySegment<float>(buffer, 0, n));
						}
					} else if (type == AudioType.OGGVORBIS) {
						using (var vorbis = new NVorbis.VorbisReader(stream, false)) {
							channels = vorbis.Channels;
							frequency = vorbis.SampleRate;
							while ((n = vorbis.ReadSamples(buffer, 0, buffer.Length)) > 0)
								samples.AddRange(new ArraySegment<float>(buffer, 0, n));
						}
					} else
						return false;
				}
			} catch (Exception e) {
				Debug.LogWarning("Audio could not be decoded as " + type + ": " + e.Message);
				return false;
			}
			if (channels <= 0 || frequency <= 0 || samples.Count < channels)
				return false;
			samples.RemoveRange(samples.Count - samples.Count % channels, samples.Count % channels);
			data = samples.ToArray();
			return true;
		}
	}
}
