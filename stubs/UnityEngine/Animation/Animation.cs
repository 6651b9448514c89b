// Stand-in for Unity's legacy UnityEngine.Animation, AnimationState, AnimationClip, AnimationEvent and QueueMode (engine not rebuilt):
// nothing is posed; the component keeps its clips and states, what plays and the values set on them. Playing states advance
// with the game time and send their clip's events (SendMessage to the animation's object) as their times pass.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	// No curves are kept, so a clip lasts until its last event (no length without events: such a state plays on untimed).
	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> list = new List<AnimationEvent>();
		public AnimationEvent[] events => this.list.ToArray();
		public void AddEvent(AnimationEvent evt) { this.list.Add(evt); this.list.Sort((a, b) => a.time.CompareTo(b.time)); }
		public float length => this.list.Count == 0 ? 0f : this.list[this.list.Count - 1].time;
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
		static readonly List<Animation> all = new List<Animation>();
		static AnimationDriver driver;
		static Animation() { Engine.OnReset += () => { all.Clear(); driver = null; }; }
		readonly List<AnimationState> states = new List<AnimationState>();
		bool autoPlayed;
		public AnimationClip clip { get; set; }
		/// <summary>Plays the default clip once the component is first active and enabled (Unity's default).</summary>
		public bool playAutomatically { get; set; } = true;

		public Animation()
		{
			all.Add(this);
			if (driver == null)
			{
				var go = new GameObject("[Animation]");
				DontDestroyOnLoad(go);
				driver = go.AddComponent<AnimationDriver>();
			}
		}

		// Once a frame: the automatic start, then the playing states advance and send the events they pass; a clip that is not
		// looping stops at its end.
		internal static void Tick(float deltaTime)
		{
			all.RemoveAll(a => a == null);
			foreach (Animation a in all.ToArray())
			{
				if (!a.isActiveAndEnabled) continue;
				if (a.playAutomatically && !a.autoPlayed && a.clip != null) { a.autoPlayed = true; a.Play(); continue; }
				foreach (AnimationState st in a.states.ToArray())
				{
					float len = st.clip == null ? 0f : st.clip.length;
					if (!st.enabled || len <= 0f) continue;
					float from = st.time;
					st.time += deltaTime * st.speed;
					foreach (AnimationEvent e in st.clip.events)
						if (e.time > from && e.time <= st.time || from == 0f && e.time == 0f) a.gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
					if (st.time >= len && st.wrapMode != WrapMode.Loop) { st.enabled = false; st.time = len; }
				}
			}
		}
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

	// Hidden object that feeds the frame loop's time to the animations.
	sealed class AnimationDriver : MonoBehaviour
	{
		void Update() => Animation.Tick(Time.deltaTime);
	}
}
