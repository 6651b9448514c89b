// Stand-in for Unity's UnityEngine.Animator and AnimatorStateInfo (engine not rebuilt): no state machine runs,
// so no state is current; the animator keeps its triggers, speed and look-at values.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public bool IsName(string name) => false;
	}

	public class Animator : Behaviour
	{
		readonly HashSet<string> triggers = new HashSet<string>();

		public float speed { get; set; } = 1f;
		public float lookAtWeight { get; private set; }
		public Vector3 lookAtPosition { get; private set; }

		// A trigger stays set, as no transition consumes it; GetBool reads it as Unity does.
		public void SetTrigger(string name) { this.triggers.Add(name); }
		public bool GetBool(string name) => this.triggers.Contains(name);
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default(AnimatorStateInfo);
		public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) { this.lookAtWeight = weight; }
		public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }
	}
}
