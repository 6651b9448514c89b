/*
 * Shatters a piece of environment when OnEvent receives "Break". After 0.05 s it starts four
 * particle systems, a camera shake and an explosion sound. It then releases the shards of
 * shardsGroup to physics in three waves with an explosion force, and finally advances the flow to
 * output 0. It runs on the Timing coroutine scheduler rather than on Unity's own coroutines.
 */
using System.Linq;
using DG.Tweening;
using DarkTonic.MasterAudio;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Action", "Call in game action of level 3",true,1)]
    public class MRGameActionLevel3 : Node {
		public float explosionRadius;
		public float explosionForce;
		public GameObject shardsGroup;
		public Mesh newCollider;
		public MeshCollider oldCollider;
		public ParticleSystem fx01;
		public ParticleSystem fx02;
		public ParticleSystem fx03;
		public ParticleSystem fx04;
		public Transform explosionCenter;
		public GameObject soundPosition1;
		public override void Init(FlowReactor _flowReactor, int _nodeIndex)
		{
			base.Init(_flowReactor, _nodeIndex);
			
			windowSize = new Vector2(200, 70);
		}
		
		public override void OnEvent(string _value)
		{
			if (_value == "Break") {
				// Any other event value is ignored.
				Timing.RunCoroutine (Break ());
			}
		}
		
		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Action Shatter environment", _editorSkin.GetStyle("Node"));
		}
		
		private void DoWindow(int _id)
		{
			DefaultGUI(_id, windowRect, flowReactor);
			
			GUI.DragWindow();
		}
		
		/// <summary>
		/// Entering the node does nothing; the work waits for "Break".
		/// </summary>
		public override void DoNode<T>(T param)
			{
			
			}
		IEnumerator<float> Break()
		{
			yield return Timing.WaitForSeconds (0.05f);
			var em1 = fx01.emission;
			var em2 = fx02.emission;
			var em3 = fx03.emission;
			var em4 = fx04.emission;
			em1.enabled = true;
			em2.enabled = true;
			em3.enabled = true;
			em4.enabled = true;

			fx01.Play ();
			fx02.Play ();
			fx03.Play ();
			fx04.Play ();
			EventManager.instance.Raise(new CameraShakeEvent(5f,0.5f,soundPosition1.transform,CameraShakeEvent.EaseShake.inOutEase));
			MasterAudio.PlaySound3DAtTransformAndForget ("ExplosionLarge", explosionCenter);


			Rigidbody[] childs;
			// Rigidbodies are sorted by object name, descending, which fixes the order in which
			// they are released.
			childs = shardsGroup.GetComponentsInChildren<Rigidbody>().OrderByDescending(go => go.name).ToArray();



			// The loops split the shards into thirds: with 9 shards they release indices 0–2, 3–5
			// and 6–8, one shard per frame, with 0.1 s between waves.
			for (int i = 0; i < childs.Length/3; i++) {
				childs [i].isKinematic = false;
				// Pushes each shard away from explosionCenter with explosionForce, falling off
				// with distance out to explosionRadius.
				childs [i].AddExplosionForce (explosionForce, explosionCenter.position, explosionRadius);
				yield return 0f;
			}
			yield return Timing.WaitForSeconds (0.1f);
			for (int i = childs.Length/3; i < childs.Length-childs.Length/3; i++) {
				childs [i].isKinematic = false;
				childs [i].AddExplosionForce (explosionForce, explosionCenter.position, explosionRadius);
				yield return 0f;
			}
			yield return Timing.WaitForSeconds (0.1f);
			for (int i = childs.Length/3 * 2; i < childs.Length; i++) {
				childs [i].isKinematic = false;
				childs [i].AddExplosionForce (explosionForce, explosionCenter.position, explosionRadius);
				yield return 0f;
			}
			flowReactor.DoNextNode(0, 0, this);
		}

		/// <summary>
		/// Walks from the last element down, swapping each with a random index below it; the
		/// integer Range excludes its maximum, so r lies in 0..i-1.
		/// </summary>
		public static void ShuffleArray<T>( T[] arr ) {
			for (int i = arr.Length - 1; i > 0; i--) {
				var r = UnityEngine.Random.Range(0, i);
				T tmp = arr[i];
				arr[i] = arr[r];
				arr[r] = tmp;
			}
		}
	}

}
