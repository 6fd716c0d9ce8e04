/*
 * Interfaces for queuing actions or coroutines, and for renting and returning float arrays of
 * exact length.
 */
using System;
using System.Collections;

namespace RuntimeAudioClipLoader.Internal
{
	public interface IActionRunner
	{
		void Enqueue(Action action);
	}
	public interface IActionAndCoroutineRunner : IActionRunner
	{
		void Enqueue(IEnumerator coroutine);
	}

	public interface IFloatArrayPool
	{
		float[] Rent(int exactLength);

		void Return(float[] array);
	}
}
