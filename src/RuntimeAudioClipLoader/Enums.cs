/*
 * Options for loading audio clips at run time: the thread used, decoder preference and choice.
 */
using RuntimeAudioClipLoader.Internal;
using UnityEngine;

namespace RuntimeAudioClipLoader
{
	public enum LoadMethod
	{
		AllPartsInBackgroundThread,

		StreamInUnityThread,

		AllPartsInUnityThread
	}

	public enum PreferredDecoder
	{
		PreferNative,

		PreferManaged
	}

	public enum SelectDecoder
	{
		AutoDetect,

		WAV,

		MP3,

		AIFF,

		Ogg
	}

	/// <summary>
	/// Unlike SelectDecoder, None replaces AutoDetect.
	/// </summary>
	public enum UsedDecoder
	{
		None,

		WAV,

		MP3,

		AIFF,

		Ogg
	}
}
