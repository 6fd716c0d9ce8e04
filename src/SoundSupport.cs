using Miniscript;
using System;
using System.Collections.Generic;
using UnityEngine;


// This class adds sound-generating capability, which is combined with
// the display subsystem because I can't think of a better place to put it.
public class SoundSupport : MonoBehaviour {
	public int sampleRate = 10464;

	Transform soundContainer;
	HashSet<AudioSource> playingSounds;
	Queue<AudioSource> recycleBin;		// inactive AudioSources

	static ValString magicHandle = new ValString("_handle");
	static List<string> soundDefProperties = new List<string> { "duration", "freq", "envelope", "waveform", "fadeIn", "fadeOut" };
	static float[] floatBuf = new float[512];

	protected void Awake() {
		var sounds = new GameObject("Sounds");
		soundContainer = sounds.transform;
		soundContainer.parent = transform.parent;
		playingSounds = new HashSet<AudioSource>();
		recycleBin = new Queue<AudioSource>();
	}

	protected void Update() {
		// Walk the set of active sounds, and remove any that are
		// no longer playing.  Recycle their AudioSources.
		List<AudioSource> done = null;
		foreach (var sound in playingSounds) {
			if (!sound.isPlaying) {
				if (done == null) done = new List<AudioSource>();
				done.Add(sound);
			}
		}
		if (done != null) {
			foreach (var sound in done) Recycle(sound);
		}
	}

	AudioSource GetOrCreateAudioSource() {
		if (recycleBin.Count > 0) {
			return recycleBin.Dequeue();
		}
		var soundObj = new GameObject("Sound");
		soundObj.transform.SetParent(soundContainer);
		return soundObj.AddComponent<AudioSource>();
	}

	private void Recycle(AudioSource audio) {
		playingSounds.Remove(audio);
		recycleBin.Enqueue(audio);
	}

	public void Play(ValMap soundDef, float volume, float pan, float speed, bool loop) {
		AudioClip clip = null;

		// See if we already have an AudioClip for this sound.
		Value v;
		soundDef.map.TryGetValue(magicHandle, out v);
		List<Def> defs = null;
		if (v is ValWrapper && ((ValWrapper)v).content is AudioClip) {
			clip = (AudioClip)((ValWrapper)v).content;
		} else {
			// Otherwise, generate one (and cache it on the source sound def).
			defs = new List<Def>();
			GatherDefs(defs, soundDef);
			clip = GenerateClip(defs);
		}

		// Cache the new clip on the sound def, and watch for changes to it.
		if (clip != null && defs != null && defs.Count > 0) {
			soundDef.map[magicHandle] = new ValWrapper(clip);
			// Replaces any earlier override on this map; only the cache-invalidating hook is kept.
			soundDef.assignOverride = (k,value) => {
				// Only edits to properties that shape the audio discard the clip; editing other
				// keys keeps the cached clip.
				if (soundDef.ContainsKey(magicHandle) && soundDefProperties.Contains(k.ToString())) {
					// The user is modifying the sound def, so discard
					// the cached audio clip.  Stop anything already playing.
					Stop(soundDef);
					soundDef.map.Remove(magicHandle);
				}
				return false;	// (normal assignment always done)
			};
		}

		// Play the resulting AudioClip.
		PlayClip(clip, volume, pan, speed, loop);
	}

	public void PlayClip(AudioClip clip, float volume=1, float pan=0, float speed=1, bool loop=false) {
		if (clip == null) return;
		var audio = GetOrCreateAudioSource();
		audio.clip = clip;
		audio.volume = volume;
		audio.panStereo = pan;
		// A zero or negative speed falls back to normal pitch rather than silence or reverse.
		audio.pitch = speed > 0 ? speed : 1;
		audio.loop = loop;
		audio.gameObject.name = "Sound (frame " + Time.frameCount + ")";
		audio.Play();
		playingSounds.Add(audio);
	}

	public void Adjust(ValMap soundDef, float volume, float pan, float speed) {
		// Find and modify a playing sound; no effect if sound not playing.
		AudioClip clip = null;
		var wrap = soundDef.Lookup(magicHandle) as ValWrapper;
		if (wrap != null) clip = wrap.content as AudioClip;
		if (clip == null) return;
		AudioSource playing = null;
		foreach (var sound in playingSounds) {
			if (sound.clip == clip) {
				playing = sound;
				break;
			}
		}
		if (playing != null) {
			playing.volume = volume;
			playing.panStereo = pan;
			playing.pitch = speed > 0 ? speed : 1;
		}
	}

	public bool IsPlaying(ValMap soundDef) {
		// Return true if this sound is playing right now.
		AudioClip clip = null;
		var wrap = soundDef.Lookup(magicHandle) as ValWrapper;
		if (wrap != null) clip = wrap.content as AudioClip;
		if (clip == null) return false;
		foreach (var sound in playingSounds) {
			if (sound.clip == clip) {
				return true;
			}
		}
		return false;
	}

	public float GetAmplitude(ValMap soundDef) {
		// Return the amplitude of this sound at the current playback location,
		// or 0 if not playing right now.
		AudioClip clip = null;
		var wrap = soundDef.Lookup(magicHandle) as ValWrapper;
		if (wrap != null) clip = wrap.content as AudioClip;
		if (clip == null) return 0;
		foreach (var sound in playingSounds) {
			if (sound.clip == clip) {
				if (!sound.isPlaying) return 0;
				float sumOfSquares = 0;
				// Centres a 512-sample window on the play position, e.g. at sample 1000 it reads
				// 744..1255; near the start it clamps to 0.
				int startSample = sound.timeSamples - floatBuf.Length/2;
				if (startSample < 0) startSample = 0;
				clip.GetData(floatBuf, startSample);
				for (int i = 0, end = floatBuf.Length; i < end; i++) {
					sumOfSquares += floatBuf[i] * floatBuf[i];
				}
				// RMS over the window, scaled by the source volume.
				return Mathf.Sqrt(sumOfSquares / floatBuf.Length) * sound.volume;
			}
		}
		return 0;	// sound not found, or not playing
	}

	public void Stop(ValMap soundDef) {
		AudioClip clip = null;
		var wrap = soundDef.Lookup(magicHandle) as ValWrapper;
		if (wrap != null) clip = wrap.content as AudioClip;
		
		if (clip == null) return;
		AudioSource playing = null;
		foreach (var sound in playingSounds) {
			if (sound.clip == clip) {
				playing = sound;
				break;
			}
		}
		if (playing != null) {
			playing.Stop();
			Recycle(playing);
		}
	}

	public void StopAll() {
		// Enqueues directly and clears afterward, since calling Recycle here would modify the set
		// during enumeration.
		foreach (var sound in playingSounds) {
			sound.Stop();
			recycleBin.Enqueue(sound);
		}
		playingSounds.Clear();
	}

	void GatherDefs(List<Def> defs, ValMap map, float levelFactor=1) {
		// Stops recursing once the list passes 16 entries, which also ends cycles where mixes
		// refer back to a def.
		if (defs.Count > 16) return;	// can't currently mix more than 16 sounds
		Def def = new Def(map);
		def.level = levelFactor;
		defs.Add(def);
		ValMap mixes = MiniscriptUtils.GetMap(map, "mixes", false);
		if (mixes == null) return;
		foreach (var v in mixes.map.Keys) {
			var mixMap = v as ValMap;
			if (mixMap == null) continue;
			// Mix keys are sound maps and values are their levels; nested levels multiply, e.g.
			// 0.5 inside 0.5 gives 0.25.
			float level = mixes.map[v].FloatValue();
			GatherDefs(defs, mixMap, levelFactor * level);
		}
	}

	static public List<float> GetLUT(Value val) {
		// A single number becomes a one-entry table, which LookupLUT treats as a constant.
		if (val is ValNumber) {
			var result = new List<float>();
			result.Add(val.FloatValue());
			return result;
		}
		if (val is ValList) {
			var objs = (val as ValList).values;
			var result = new List<float>(objs.Count);
			for (int i = 0; i < objs.Count; i++) {
				result.Add(objs[i].FloatValue());
			}
			return result;
		}
		return null;
	}

	AudioClip GenerateClip(List<Def> defs) {
		// Prepare to create our sample array.
		int maxSamples = 0;
		float totalLevel = 0;
		foreach (var def in defs) {
			def.PrepareSample();
			// The clip length is the longest def, e.g. 0.5 s at 10464 Hz gives 5232 samples;
			// shorter defs go silent after their duration.
			int samples = Mathf.RoundToInt(sampleRate * def.duration);
			if (samples > maxSamples) maxSamples = samples;
			totalLevel += def.level;
		}
		// Dividing by the summed levels keeps the mixed output within the range of one full-level
		// sound.
		float normalizationFactor = 1f / totalLevel;

		// Create our sound effect.
		int offset = 0;
		// Unity may call the reader several times in chunks; offset carries the absolute sample
		// position across calls.
		return AudioClip.Create("CustomSound", maxSamples, 1, sampleRate, false, data => {
			for (int i = 0; i < data.Length; i++) {
				float time = (float)(offset + i) / sampleRate;
				float sum = 0;
				foreach (Def def in defs) sum += def.NextSample(time);
				data[i] = sum * normalizationFactor;
			}
			offset += data.Length;
		});
	}

	class Def {
		public List<float> waveform;
		public List<float> envelope;
		public List<float> freq;
		public float duration;
		public float level = 1;
		public float fadeIn = 0.01f;
		public float fadeOut = 0.01f;
		private float curWaveStart;
		private float curWaveLength;
		
		public Def(ValMap soundDef) {
			waveform = GetLUT(soundDef["waveform"]);
			envelope = GetLUT(soundDef["envelope"]);
			freq = GetLUT(soundDef["freq"]);
			duration = MiniscriptUtils.GetFloat(soundDef, "duration", 1);
			fadeIn = MiniscriptUtils.GetFloat(soundDef, "fadeIn", 0.01f);
			fadeOut = MiniscriptUtils.GetFloat(soundDef, "fadeOut", 0.01f);
		}
		
		public void PrepareSample() {
			// Call this before calling NextSample for one a sequence.
			curWaveStart = 0;
			// The first wave uses the first frequency entry; later waves look frequency up by
			// progress through the duration.
			curWaveLength = 1 / freq[0];
		}
		
		public float NextSample(float time) {
			// Return a single sample for the given time.
			if (time > duration) return 0;
			// t is progress through the sound, 0 to 1, used for the envelope and frequency tables.
			float t = time / duration;
			float wt = (time - curWaveStart) / curWaveLength;
			// Frequency only changes at wave boundaries, so a wave keeps one length and the
			// waveform stays continuous.
			if (wt >= 1) {
				// Time to start the next wave.
				curWaveStart += curWaveLength;
				// Look up frequency and duration for the next wave.
				float f = LookupLUT(freq, t);
				curWaveLength = 1 / f;
				wt -= 1;
			}
			float result = LookupLUT(waveform, wt);		// might never be more than one wave per call
			result *= LookupLUT(envelope, t);
			result *= level;
			// Fade in and out to avoid pops.
			if (time < fadeIn) result *= Mathf.Lerp(0, 1, time / fadeIn);
			// Linear fade over the final fadeOut seconds, reaching 0 at the end of the duration.
			if (time > duration - fadeOut) result *= Mathf.Lerp(0, 1, (duration - time) / fadeOut);

			return result;
		}
	}

	// Built-in waveform shapes

	static public List<float> SquareWave(int sampleCount) {
		var result = new List<float>(sampleCount);
		for (int i=0; i<sampleCount; i++) result.Add(i < sampleCount/2 ? 1 : -1);
		return result;
	}
	static public List<float> SineWave(int sampleCount) {
		var result = new List<float>(sampleCount);
		// Dividing by sampleCount gives the per-sample step.
		float radPerCycle = Mathf.PI * 2;
		for (int i=0; i<sampleCount; i++) result.Add(Mathf.Sin(radPerCycle * i / sampleCount));
		return result;
	}
	static public List<float> NoiseWave(int sampleCount, int seed=42) {
		System.Random r = new System.Random(seed);
		var result = new List<float>(sampleCount);
		for (int i=0; i<sampleCount; i++) result.Add((float)(r.NextDouble() * 2 - 1));
		return result;
	}
	static public List<float> SawtoothWave() {
		var result = new List<float>(2);
		result.Add(1);
		result.Add(-1);
		return result;
	}
	static public List<float> TriangleWave() {
		var result = new List<float>(3);
		result.Add(1);
		result.Add(-1);
		result.Add(1);
		return result;
	}
	static public List<float> FadeInOut(float fadeIn, float fadeOut, int sampleCount=128) {
		var result = new List<float>(sampleCount);
		for (int i=0; i<sampleCount; i++) {
			float level = 1;
			float x = (float)i / sampleCount;
			if (x < fadeIn) {
				level *= x / fadeIn;
			}
			if (x > 1 - fadeOut) {
				level *= (1 - x) / fadeOut;
			}
			result.Add(level);
		}
		return result;
	}

	// LUT lookup:  0 is the first entry, 1 is the last, and each index between is lerped.
	static float LookupLUT(List<float> samples, float t) {
		if (samples.Count == 1 || t <= 0) return samples[0];
		if (t >= 1) return samples[samples.Count-1];
		if (samples.Count == 2) {
			// fast common case
			return Mathf.Lerp(samples[0], samples[1], t);
		}
		// Find the two samples we want to lerp between.
		
		// Sample i counts for ((1/(n-1)) * i) to ((1/(n-1)) * (i+1))
		float step = 1f/(samples.Count-1);
		// For 5 entries step is 0.25, so t=0.6 gives index 2 and lerps 40% from entry 2 to entry
		// 3.
		int index = Mathf.FloorToInt(t / step);
		
		// Now... where are we between sample i and sample i+1?
		float tRel = t - step*index;
		return Mathf.Lerp(samples[index], samples[index+1], tRel / step);
	}

	static public float FrequencyForNote(float noteNum) {
		// Convert a MIDI note number into a frequency in Hz.
		// noteNum is a float; fractional values are interpolated within the semitone.
		float semitonesFromA = noteNum - 69;
		// Note 69 is 440 Hz; each 12 notes double it, e.g. note 81 gives 880 Hz.
		return Mathf.Pow(2, semitonesFromA / 12) * 440;
	}
}
