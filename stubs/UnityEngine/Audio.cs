// Stand-in for the game engine's audio: AudioClip keeps samples, AudioSource keeps time; nothing is heard.
using System;

namespace UnityEngine {

public sealed class AudioClip : Object {
	float[] data = new float[0];
	public int samples { get; private set; }
	public int channels { get; private set; }
	public int frequency { get; private set; }
	public float length => frequency > 0 ? (float)samples / frequency : 0;

	public delegate void PCMReaderCallback(float[] data);

	/// <summary>A clip of lengthSamples per channel; the reader fills it in chunks.</summary>
	public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) {
		var c = new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		c.data = new float[lengthSamples * channels];
		var chunk = new float[4096 * channels];
		for (int pos = 0; pos < c.data.Length; pos += chunk.Length) {
			int n = Math.Min(chunk.Length, c.data.Length - pos);
			if (n < chunk.Length) chunk = new float[n];
			pcmreadercallback(chunk);
			Array.Copy(chunk, 0, c.data, pos, n);
		}
		return c;
	}

	/// <summary>Copies samples (interleaved) from offsetSamples on; past the end reads as silence.</summary>
	public bool GetData(float[] data, int offsetSamples) {
		int start = offsetSamples * channels;
		for (int i = 0; i < data.Length; i++) data[i] = start + i < this.data.Length ? this.data[start + i] : 0;
		return true;
	}
}

/// <summary>Plays by the clock: isPlaying holds for clip.length / |pitch| seconds, or while looping.</summary>
public sealed class AudioSource : Behaviour {
	public AudioClip clip { get; set; }
	public float volume { get; set; } = 1;
	public float panStereo { get; set; }
	public float pitch { get; set; } = 1;
	public bool loop { get; set; }
	float startTime;
	bool playing;

	float Elapsed => Time.realtimeSinceStartup - startTime;
	float Duration => clip == null || pitch == 0 ? 0 : clip.length / Math.Abs(pitch);

	public bool isPlaying => playing && clip != null && (loop || Elapsed < Duration);
	/// <summary>The play position in samples, following the clock.</summary>
	public int timeSamples {
		get {
			if (!isPlaying) return 0;
			int s = (int)(Elapsed * Math.Abs(pitch) * clip.frequency);
			return clip.samples > 0 ? s % clip.samples : 0;
		}
	}

	public void Play() { playing = true; startTime = Time.realtimeSinceStartup; }
	public void Stop() { playing = false; }
}
}
