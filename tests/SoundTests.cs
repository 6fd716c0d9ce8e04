/*
 * Tests Sound, RawData, WAV loading and the http intrinsic. Script checks print a letter tag
 * before their values, so Assert.Contains can find each result on the screen. Wav builds a mono
 * 8000 Hz file in memory, and Load decodes it with AudioLoader. Server is a local HttpListener on
 * a free port. It answers fixed bodies by path and records each request's method, content type and
 * body for the tests to search.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using RuntimeAudioClipLoader;
using UnityEngine;
using Xunit;

public class SoundTests {
	static void Boot() {
		Script.Usr("sound");
		Player.Boot();
	}

	[Fact]
	public void SoundPlaysAdjustsAndStops() {
		Boot();
		// After init 0.5, the sound is expected to have stopped once 0.6 seconds have passed.
		Assert.Contains("A11", Player.Run("s = new Sound; s.init 0.5, 440; s.play; print \"A\" + s.isPlaying + (s.amp > 0)\n"));
		Assert.Contains("B0", Player.Run("wait 0.6; print \"B\" + s.isPlaying\n"));
		// adjust 0.25 must bring the amplitude below half of what it was.
		Assert.Contains("C1", Player.Run("s.play; a = s.amp; s.adjust 0.25; print \"C\" + (s.amp < a/2)\n"));
		Assert.Contains("D0", Player.Run("s.stop; print \"D\" + s.isPlaying\n"));
		var screen = Player.Run("b = new Sound; b.init 1, 880; s.mix b; s.play; b.play; print \"E\" + s.isPlaying + b.isPlaying; Sound.stopAll; print \"F\" + s.isPlaying + b.isPlaying\n");
		Assert.Contains("E11", screen);
		Assert.Contains("F00", screen);
		// noteFreq(69) is expected to give 440, the A above middle C in MIDI numbering.
		Assert.Contains("G509 440", Player.Run("print \"G\" + len(Sound.noiseWave) + \" \" + noteFreq(69)\n"));
	}

	[Fact]
	public void MixLevelsAreNormalized() {
		// constant waves 1 and -1 mixed at level 0.5 give (1 - 0.5) / 1.5
		Boot();
		var screen = Player.Run("a = new Sound; a.init 2, 100, 1, [1,1]; b = new Sound; b.init 2, 100, 1, [-1,-1]; a.mix b, 0.5; a.play; wait 0.2; print \"M\" + round(a.amp * 100)\n");
		// (1 - 0.5) / 1.5 is one third, and round(33.33) prints as 33.
		Assert.Contains("M33", screen);
	}

	[Fact]
	public void StartupChimePlays() {
		Boot();
		Player.Run("_startupChime\n");
		var chime = UnityEngine.Object.FindObjectOfType<MiniMicroAPI>().startupChime;
		Assert.NotNull(chime);
		// The clip must be found on some AudioSource in the scene after _startupChime runs.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip == chime);
	}

	// A WAV file of one channel at 8000 Hz; format 1 = PCM, 3 = float.
	static byte[] Wav(int format, int bits, byte[] data, string riff = "RIFF") {
		var m = new MemoryStream();
		var w = new BinaryWriter(m);
		// The size after "RIFF" counts the 36 header bytes that follow it, plus the data. The fmt
		// chunk is 16 bytes long, and its byte rate is rate × bits / 8, so 16 bits gives 16000 and
		// a block align of 2.
		w.Write(Encoding.ASCII.GetBytes(riff)); w.Write(36 + data.Length); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
		w.Write(16); w.Write((short)format); w.Write((short)1); w.Write(8000); w.Write(8000 * bits / 8);
		w.Write((short)(bits / 8)); w.Write((short)bits);
		w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data.Length); w.Write(data);
		return m.ToArray();
	}

	static AudioClip Load(byte[] file) {
		var loader = new AudioLoader(new AudioLoaderConfig { DataStream = new MemoryStream(file) });
		loader.StartLoading();
		// Loading from a memory stream must finish within StartLoading. AudioClip is null for a
		// file the loader rejects.
		Assert.True(loader.IsLoadingDone);
		return loader.AudioClip;
	}

	[Fact]
	public void WavSampleWidthsDecodeAndBadHeadersAreRejected() {
		// Each case is one sample at half of full scale. For 8-bit unsigned, 192 is 64 above the
		// midpoint 128. Little-endian 0x4000 is half of 0x8000, and the 24-bit and 32-bit cases
		// work the same way. The 64-bit float holds -0.5.
		var cases = new (int format, int bits, byte[] half)[] {
			(1, 8, new byte[] { 192 }), (1, 16, new byte[] { 0, 0x40 }), (1, 24, new byte[] { 0, 0, 0x40 }),
			(1, 32, new byte[] { 0, 0, 0, 0x40 }), (3, 32, BitConverter.GetBytes(0.5f)), (3, 64, BitConverter.GetBytes(-0.5)) };
		foreach (var c in cases) {
			var clip = Load(Wav(c.format, c.bits, c.half));
			var buf = new float[1];
			clip.GetData(buf, 0);
			Assert.Equal(c.format == 3 && c.bits == 64 ? -0.5f : 0.5f, buf[0]);
		}
		Assert.Null(Load(Wav(1, 16, new byte[2], "RIFX")));	// not RIFF
		Assert.Null(Load(Wav(1, 12, new byte[2])));			// no such sample width
		Assert.Null(Load(Wav(2, 16, new byte[2])));			// compressed
	}

	[Fact]
	public void RawDataJobs() {
		Boot();
		// 4294967295 is 2^32 - 1, the largest 32-bit unsigned value.
		Assert.Contains("U4294967295", Player.Run("r = new RawData; r.resize 8; r.setUint 0, 4294967295; print \"U\" + r.uint(0)\n"));
		// 258 is 0x0102. Stored little-endian by default, it gives bytes 2,1, and with
		// littleEndian 0 it gives 1,2.
		Assert.Contains("S2,1,258", Player.Run("r.setShort 0, 258; print \"S\" + r.byte(0) + \",\" + r.byte(1) + \",\" + r.short(0)\n"));
		Assert.Contains("S1,2,258", Player.Run("r.littleEndian = 0; r.setShort 0, 258; print \"S\" + r.byte(0) + \",\" + r.byte(1) + \",\" + r.short(0)\n"));
		// "é" takes two bytes in UTF-8, so "hé" is 3 bytes, the count setUtf8 answers.
		Assert.Contains("T3hé", Player.Run("n = r.setUtf8(2, \"hé\"); print \"T\" + n + r.utf8(2, n)\n"));
		// An index of -1 reads the last of the 8 bytes.
		Assert.Contains("N42", Player.Run("r.setByte 7, 42; print \"N\" + r.byte(-1)\n"));
		Assert.Contains("Index", Player.Run("print r.byte(8)\n"));
		Assert.EndsWith("(index out of range) [line 1]\n]", Player.Run("print r.utf8(9, 1)\n"));
		Assert.EndsWith("(index out of range) [line 1]\n]", Player.Run("print (new RawData).utf8\n"));
	}

	// An HTTP server of our own; it answers by path and records what it was sent.
	class Server : IDisposable {
		public string url;
		public List<string> received = new List<string>();
		HttpListener listener = new HttpListener();
		static readonly byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==");

		public Server() {
			// Binding to port 0 lets the system choose a free port. The probe is stopped so that
			// HttpListener can take that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener.Prefixes.Add(url);
			listener.Start();
			Task.Run(Serve);
		}

		async Task Serve() {
			while (listener.IsListening) {
				HttpListenerContext ctx;
				// GetContextAsync throws once Dispose closes the listener, which ends the loop.
				try { ctx = await listener.GetContextAsync(); } catch { return; }
				var req = ctx.Request;
				string body = new StreamReader(req.InputStream).ReadToEnd();
				// The list is written on the serving task and read by the test, hence the lock.
				lock (received) received.Add(req.HttpMethod + " " + req.ContentType + " " + body);
				var (type, data) = req.Url.AbsolutePath switch {
					"/text" => ("text/plain", Encoding.UTF8.GetBytes("hello")),
					"/json" => ("application/json", Encoding.UTF8.GetBytes("{\"a\":1}")),
					"/img.png" => ("image/png", png),
					"/snd.wav" => ("audio/wav", Wav(1, 16, new byte[8000])),
					"/bin" => ("application/octet-stream", new byte[10]),
					_ => ("text/plain", Encoding.UTF8.GetBytes("ok " + req.HttpMethod)) };
				ctx.Response.ContentType = type;
				ctx.Response.OutputStream.Write(data);
				ctx.Response.Close();
			}
		}

		public void Dispose() { listener.Close(); }
	}

	[Fact]
	public void HttpGetGivesEachContentType() {
		// Disposing at the end of the test closes the listener and ends Serve.
		using var server = new Server();
		Boot();
		Player.Run($"base = \"{server.url}\"\n");
		Assert.Contains("T:hello", Player.Run("print \"T:\" + http.get(base + \"text\")\n"));
		Assert.Contains("J:{\"a\":1}", Player.Run("print \"J:\" + http.get(base + \"json\")\n"));
		// The served PNG is expected to load as an image 3 wide and 2 high.
		Assert.Contains("I:3x2", Player.Run("i = http.get(base + \"img.png\"); print \"I:\" + i.width + \"x\" + i.height\n"));
		Assert.Contains("W:0.5", Player.Run("w = http.get(base + \"snd.wav\"); print \"W:\" + w.duration\n"));
		Assert.Contains("B:10", Player.Run("b = http.get(base + \"bin\"); print \"B:\" + b.len\n"));
	}

	[Fact]
	public void HttpSendsAndReportsErrors() {
		using var server = new Server();
		Boot();
		Player.Run($"base = \"{server.url}\"\n");
		// Paths not listed fall to the default answer, "ok " plus the method.
		var screen = Player.Run("print http.post(base + \"p\", {\"name\": \"Ann\"}) + http.post(base + \"p\", \"hi there\") + http.put(base + \"p\", \"put this\") + http.delete(base + \"p\")\n");
		Assert.Contains("ok POSTok POSTok PUTok DELETE", screen);
		// A failed request is expected to return text that starts with a word character, printed
		// after "E:".
		Assert.Matches(@"\nE:\w", Player.Run("print \"E:\" + http.get(\"http://127.0.0.1:1/x\")\n"));
		// A posted map must arrive as multipart/form-data, and a string as the raw body.
		Assert.Contains(server.received, r => r.StartsWith("POST multipart/form-data") && r.Contains("Ann"));
		Assert.Contains(server.received, r => r.StartsWith("POST") && r.EndsWith("hi there"));
		Assert.Contains(server.received, r => r.StartsWith("PUT") && r.EndsWith("put this"));
		Assert.Contains(server.received, r => r.StartsWith("DELETE"));
	}
}
