/*
 * Plays the parasite's flesh explosion with sound and swaps its skinned mesh to the open form at
 * the end. OnSpawned restores the closed mesh, so a pooled parasite starts closed.
 */
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

public class ParasiteAnimationEvents : MonoBehaviour {

	public AgentSpawnParasite parasiteSpawn;
    public ParticleSystem fleshExplosion;
    public Mesh parasiteOpen;
    public Mesh parasiteNormal;
    public SkinnedMeshRenderer parasiteOriginal;

    public void OnSpawned() {
        parasiteOriginal.sharedMesh = parasiteNormal;
    }

    public void FleshExplosion() {
        fleshExplosion.Play();
		
		MasterAudio.PlaySound3DAtTransformAndForget("ParasiteFleshExplode", transform);
    }

    public void AnimationEnd() {
        parasiteOriginal.sharedMesh = parasiteOpen;
    }

}
