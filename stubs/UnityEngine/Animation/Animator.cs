// Stand-in for Unity's UnityEngine.Animator and AnimatorStateInfo (engine not rebuilt):
// no state machine runs; the animator keeps its parameters, speed, look-at and the state last played.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string stateName;
		public bool IsName(string name) => name == this.stateName;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<int, string> played = new Dictionary<int, string>();

		public float speed { get; set; } = 1f;
		public float lookAtWeight { get; private set; }
		public Vector3 lookAtPosition { get; private set; }

		public void SetBool(string name, bool value) { this.bools[name] = value; }
		public bool GetBool(string name) => this.bools.TryGetValue(name, out bool v) && v;
		// A trigger is a bool that stays set (no transition consumes it).
		public void SetTrigger(string name) { this.bools[name] = true; }
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { this.played[layer < 0 ? 0 : layer] = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = this.played.TryGetValue(layerIndex, out string s) ? s : null };
		public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) { this.lookAtWeight = weight; }
		public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }
	}
}
