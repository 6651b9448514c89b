// Stand-in for Thread Ninja (CielaSpike): StartCoroutineAsync runs the coroutine on the engine's frame loop; Ninja.JumpBack / JumpToUnity
// (switch to a background thread / back to the main thread) go straight on, so the whole coroutine runs on the main thread.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
	public static class Ninja
	{
		public static readonly object JumpBack = new object(), JumpToUnity = new object();
	}

	public static class ThreadNinjaMonoBehaviourExtensions
	{
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine) { return behaviour.StartCoroutine(Run(routine)); }

		static IEnumerator Run(IEnumerator routine)
		{
			while (routine.MoveNext())
				if (routine.Current != Ninja.JumpBack && routine.Current != Ninja.JumpToUnity) yield return routine.Current;
		}
	}
}
