// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

namespace RuntimeAudioClipLoader {
public class AudioLoaderConfig {
	public Stream DataStream { get; set; }
	public SelectDecoder AudioFormat { get; set; }
}
public class AudioLoader {
	public AudioLoader(AudioLoaderConfig config) { }
	public void StartLoading() { throw new System.NotImplementedException(); }
	public AudioClip AudioClip { get; }
	public bool IsLoadingDone { get; }
}
}
