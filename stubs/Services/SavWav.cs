// Replacement for the SavWav helper: writes a clip's samples as a 16-bit PCM WAV file.
using System;
using System.IO;
using UnityEngine;

public static class SavWav
{
	public static bool Save(string filename, AudioClip clip)
	{
		if (!filename.ToLower().EndsWith(".wav")) filename += ".wav";
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
		var samples = new float[clip.samples * clip.channels];
		clip.GetData(samples, 0);
		using (var writer = new BinaryWriter(File.Create(filename)))
		{
			int dataSize = samples.Length * 2;
			writer.Write("RIFF".ToCharArray());
			writer.Write(36 + dataSize);
			writer.Write("WAVEfmt ".ToCharArray());
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)clip.channels);
			writer.Write(clip.frequency);
			writer.Write(clip.frequency * clip.channels * 2);
			writer.Write((short)(clip.channels * 2));
			writer.Write((short)16);
			writer.Write("data".ToCharArray());
			writer.Write(dataSize);
			foreach (float s in samples) writer.Write((short)(Math.Max(-1f, Math.Min(1f, s)) * short.MaxValue));
		}
		return true;
	}
}
