/*
 * Blows open a bunker door. Entering the node starts a coroutine and advances the flow to output 0
 * immediately, so the explosion plays out while later nodes already run. The coroutine shows the
 * bomb for explosionDelay seconds, then shows the explosion and swaps the intact door for the
 * demolished one with a damage decal. It then hides the bomb and plays a sound; smoke follows
 * after 1 s and is stopped 6 s later.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Action", "in game action for level 8, start explosion", true, 1)]
    public class MRGameActionLevel8B : Node
    {
        public ParticleSystem explosion;
        public ParticleSystem smoke;
        public Transform audioTarget;
        public GameObject bunkerDoor;
        public GameObject bunkerDoorDemolished;
        public GameObject bunkerDamageDecal;
        public GameObject bomb;
        /// <summary>
        /// Seconds the bomb stays visible before it goes off.
        /// </summary>
        public float explosionDelay;
        private string eventID = "DoExplosion";

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);

            windowSize = new Vector2(200, 70);
        }
        private void DoEvent(OnWaveEventPoint _event)
        {

        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Game Action Level 8 Explosion", _editorSkin.GetStyle("Node"));
        }

        private void DoWindow(int _id)
        {
            GUILayout.FlexibleSpace();

            DefaultGUI(_id, windowRect, flowReactor);

            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            DoAction();

            flowReactor.DoNextNode(0, 0, this);
        }

        private void DoAction()
        {
            StartCoroutine(Explode());
        }

        IEnumerator Explode()
        {
            bomb.gameObject.SetActive(true);
            yield return new WaitForSeconds(explosionDelay);
            // The explosion object is activated and its emission enabled; Play is not called here.
            explosion.gameObject.SetActive(true);

            var em1 = explosion.emission;
            em1.enabled = true;

            bunkerDoor.SetActive(false);
            bunkerDoorDemolished.SetActive(true);
            bunkerDamageDecal.SetActive(true);
            bomb.gameObject.SetActive(false);

            MasterAudio.PlaySound3DAtTransformAndForget("ExplosionLarge01", audioTarget);

            yield return new WaitForSeconds(1f);

            smoke.gameObject.SetActive(true);
            var em2 = smoke.emission;
            em2.enabled = true;
            yield return new WaitForSeconds(6f);

            // Stop ends emission 6 s after the smoke starts; particles already emitted are left to
            // fade out on their own.
            smoke.Stop();
        }
    }
}
