// Stand-in for Unity's coroutine types (Coroutine, yield instructions, AsyncOperation): resumed by the frame loop in Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string method;
		internal readonly List<IEnumerator> stack = new List<IEnumerator>();
		internal object wait;
		internal int frame;
		internal float until;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return this.keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until;
		public WaitForSecondsRealtime(float time) { this.until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < this.until; } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal Action load;
		bool activate = true;

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get { return this.activate; } set { this.activate = value; } }
		/// <summary>
		/// A handler added after Finish has run is never called in this stub, because the event is
		/// only raised inside Finish; Unity calls a handler registered after completion straight
		/// away.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void Finish() { this.progress = 1f; this.isDone = true; this.completed?.Invoke(this); }
	}
}
