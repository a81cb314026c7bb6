// Stands for the SavWav script: TrimToLength cuts a clip to its first seconds, and Save writes a clip
// as a 16-bit PCM WAV file into Application.temporaryCachePath.
using System;
using System.IO;
using UnityEngine;

public static class SavWav
{
	/// <summary>A new clip holding the first seconds of clip (all of it when shorter); null for null.</summary>
	public static AudioClip TrimToLength(AudioClip clip, float seconds)
	{
		if (clip == null)
			return null;
		int frames = Math.Max(0, Math.Min(clip.samples, (int)(seconds * clip.frequency)));
		float[] data = new float[clip.samples * clip.channels];
		clip.GetData(data, 0);
		Array.Resize(ref data, frames * clip.channels);
		AudioClip trimmed = AudioClip.Create(clip.name, frames, clip.channels, clip.frequency, false);
		trimmed.SetData(data, 0);
		return trimmed;
	}

	/// <summary>Writes the clip as filename (".wav" added when missing); false when there is no clip or it fails.</summary>
	public static bool Save(string filename, AudioClip clip)
	{
		if (clip == null) {
			Debug.LogError("SavWav: no clip to save as " + filename);
			return false;
		}
		if (!filename.ToLowerInvariant().EndsWith(".wav"))
			filename += ".wav";
		string path = Path.Combine(Application.temporaryCachePath, filename);
		float[] data = new float[clip.samples * clip.channels];
		clip.GetData(data, 0);
		try {
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (var w = new BinaryWriter(File.Create(path))) {
				int bytes = data.Length * 2;
				w.Write("RIFF".ToCharArray());
				w.Write(36 + bytes);
				w.Write("WAVEfmt ".ToCharArray());
				w.Write(16);
				w.Write((short)1);
				w.Write((short)clip.channels);
				w.Write(clip.frequency);
				w.Write(clip.frequency * clip.channels * 2);
				w.Write((short)(clip.channels * 2));
				w.Write((short)16);
				w.Write("data".ToCharArray());
				w.Write(bytes);
				foreach (float f in data)
					w.Write((short)(Math.Max(-1f, Math.Min(1f, f)) * short.MaxValue));
			}
			return true;
		} catch (Exception e) {
			Debug.LogError("SavWav: " + path + ": " + e.Message);
			return false;
		}
	}
}
