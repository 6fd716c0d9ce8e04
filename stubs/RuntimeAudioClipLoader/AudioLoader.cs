// Stands in for the runtime audio clip loader: decodes WAV (own code), Ogg (NVorbis) and MP3 (NLayer) into an AudioClip.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace RuntimeAudioClipLoader {

/// <summary>
/// What to load: the encoded data, and its format (AutoDetect looks at the header).
/// </summary>
public class AudioLoaderConfig {
	public Stream DataStream { get; set; }
	public SelectDecoder AudioFormat { get; set; } = SelectDecoder.AutoDetect;
}

/// <summary>
/// Decodes the config's data into an AudioClip. Loading is done at once, in StartLoading; data that
/// cannot be decoded leaves AudioClip null.
/// </summary>
public class AudioLoader {
	readonly AudioLoaderConfig config;

	public AudioLoader(AudioLoaderConfig config) { this.config = config; }

	public AudioClip AudioClip { get; private set; }
	public bool IsLoadingDone { get; private set; }

	public void StartLoading() {
		var mem = new MemoryStream();
		config.DataStream.CopyTo(mem);
		byte[] data = mem.ToArray();
		var format = config.AudioFormat == SelectDecoder.AutoDetect ? Detect(data) : config.AudioFormat;
		float[] samples = null;
		int channels = 0, rate = 0;
		if (format == SelectDecoder.WAV) {
			samples = DecodeWav(data, out channels, out rate);
		} else if (format == SelectDecoder.Ogg) {
			using var reader = new NVorbis.VorbisReader(new MemoryStream(data), true);
			channels = reader.Channels;
			rate = reader.SampleRate;
			samples = ReadAll(reader.ReadSamples);
		} else if (format == SelectDecoder.MP3) {
			var mp3 = new NLayer.MpegFile(new MemoryStream(data));
			channels = mp3.Channels;
			rate = mp3.SampleRate;
			samples = ReadAll(mp3.ReadSamples);
		} else {
			Debug.LogWarning("AudioLoader: cannot decode " + (format == SelectDecoder.AutoDetect ? "unrecognized data" : format.ToString()));
		}
		if (samples != null && channels > 0) AudioClip = MakeClip(samples, channels, rate);
		IsLoadingDone = true;
	}

	/// <summary>
	/// Picks the decoder from the first bytes: RIFF/WAVE, OggS, or an ID3 tag or MPEG frame sync.
	/// </summary>
	static SelectDecoder Detect(byte[] d) {
		if (d.Length >= 12 && Tag(d, 0) == "RIFF" && Tag(d, 8) == "WAVE") return SelectDecoder.WAV;
		if (d.Length >= 4 && Tag(d, 0) == "OggS") return SelectDecoder.Ogg;
		if (d.Length >= 3 && Tag(d, 0, 3) == "ID3") return SelectDecoder.MP3;
		if (d.Length >= 2 && d[0] == 0xFF && (d[1] & 0xE0) == 0xE0) return SelectDecoder.MP3;
		return SelectDecoder.AutoDetect;	// (not recognized)
	}

	static string Tag(byte[] d, int pos, int len = 4) {
		return Encoding.ASCII.GetString(d, pos, len);
	}

	static float[] ReadAll(Func<float[], int, int, int> read) {
		var all = new List<float>();
		var buf = new float[16384];
		int n;
		while ((n = read(buf, 0, buf.Length)) > 0) all.AddRange(new ArraySegment<float>(buf, 0, n));
		return all.ToArray();
	}

	/// <summary>
	/// Makes a clip of the given interleaved samples; the clip reads them through its PCM reader.
	/// </summary>
	static AudioClip MakeClip(float[] samples, int channels, int rate) {
		int pos = 0;
		return AudioClip.Create("", samples.Length / channels, channels, rate, false, buf => {
			int n = Math.Clamp(samples.Length - pos, 0, buf.Length);
			Array.Copy(samples, pos, buf, 0, n);
			Array.Clear(buf, n, buf.Length - n);
			pos += buf.Length;
		});
	}

	/// <summary>
	/// Reads a RIFF WAVE file: integer PCM of 8, 16, 24 or 32 bits, or 32/64-bit float, including
	/// the extensible form. Answers the interleaved samples, or null (with a warning) for a file
	/// whose header we cannot use.
	/// </summary>
	static float[] DecodeWav(byte[] d, out int channels, out int rate) {
		channels = rate = 0;
		if (d.Length < 12 || Tag(d, 0) != "RIFF" || Tag(d, 8) != "WAVE") return Reject("not a RIFF WAVE file");
		int format = 0, bits = 0;
		int pos = 12;
		while (pos + 8 <= d.Length) {
			string id = Tag(d, pos);
			int size = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(pos + 4));
			pos += 8;
			if (size < 0) return Reject("bad chunk size");
			if (id == "fmt ") {
				if (size < 16 || pos + size > d.Length) return Reject("bad fmt chunk");
				var fmt = d.AsSpan(pos);
				format = BinaryPrimitives.ReadUInt16LittleEndian(fmt);
				channels = BinaryPrimitives.ReadUInt16LittleEndian(fmt.Slice(2));
				rate = BinaryPrimitives.ReadInt32LittleEndian(fmt.Slice(4));
				bits = BinaryPrimitives.ReadUInt16LittleEndian(fmt.Slice(14));
				if (format == 0xFFFE && size >= 26) format = BinaryPrimitives.ReadUInt16LittleEndian(fmt.Slice(24));
			} else if (id == "data") {
				bool pcm = format == 1 && (bits == 8 || bits == 16 || bits == 24 || bits == 32);
				bool flt = format == 3 && (bits == 32 || bits == 64);
				if (channels == 0 || rate <= 0 || !(pcm || flt)) return Reject("unsupported format or no fmt chunk");
				int width = bits / 8;
				int count = Math.Min(size, d.Length - pos) / width;
				var samples = new float[count - count % channels];
				for (int i = 0; i < samples.Length; i++) {
					var s = d.AsSpan(pos + i * width);
					samples[i] = flt ? (bits == 32 ? BinaryPrimitives.ReadSingleLittleEndian(s) : (float)BinaryPrimitives.ReadDoubleLittleEndian(s))
						: bits == 8 ? (s[0] - 128) / 128f
						: bits == 16 ? BinaryPrimitives.ReadInt16LittleEndian(s) / 32768f
						: bits == 24 ? (s[0] | s[1] << 8 | (sbyte)s[2] << 16) / 8388608f
						: BinaryPrimitives.ReadInt32LittleEndian(s) / 2147483648f;
				}
				return samples;
			}
			pos = (int)Math.Min((long)pos + size + (size & 1), d.Length);
		}
		return Reject("no data chunk");
	}

	static float[] Reject(string why) {
		Debug.LogWarning("AudioLoader: WAV " + why);
		return null;
	}
}
}
