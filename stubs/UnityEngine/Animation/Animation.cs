// Stand-in for Unity's legacy UnityEngine.Animation, AnimationState, AnimationClip and QueueMode (engine not rebuilt):
// nothing is posed; the component keeps its clips and states, what plays and the values set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	// No curves are kept, so a clip has no length.
	public class AnimationClip : Object
	{
		public float length => 0f;
	}

	public class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length => this.clip != null ? this.clip.length : 0f;
		public static implicit operator bool(AnimationState exists) => exists != null;
	}

	public class Animation : Behaviour
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool isPlaying => this.states.Exists(s => s.enabled);

		public AnimationState this[string name] => this.states.Find(s => s.name == name);
		public void AddClip(AnimationClip clip, string newName)
		{
			this.states.RemoveAll(s => s.name == newName);
			this.states.Add(new AnimationState { name = newName, clip = clip, wrapMode = this.wrapMode });
		}

		// Playing a state stops (and rewinds) the others and keeps its own time; the default clip plays under its own name.
		public bool Play()
		{
			if (this.clip == null) return false;
			if (this[this.clip.name] == null) this.AddClip(this.clip, this.clip.name);
			return this.Play(this.clip.name);
		}
		public bool Play(string animation)
		{
			AnimationState st = this[animation];
			if (st == null) { Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState s in this.states) if (s != st) { s.enabled = false; s.time = 0f; }
			st.enabled = true; st.wrapMode = this.wrapMode;
			return true;
		}
		public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers)
		{
			AnimationState st = this[animation];
			if (st != null && (queue == QueueMode.PlayNow || !this.isPlaying)) this.Play(animation);
			return st;
		}
		public void Stop() { foreach (AnimationState s in this.states) { s.enabled = false; s.time = 0f; } }
		public void Rewind() { foreach (AnimationState s in this.states) s.time = 0f; }
		public void Sample() { }
	}
}
