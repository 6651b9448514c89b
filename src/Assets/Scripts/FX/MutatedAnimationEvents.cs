/*
 * Plays a mutated enemy's attack effects. It raises hit events on a cooldown, flies a particle
 * emitter to the target with shockwaves, sound and camera shake, and plays a roar. EnableAttack
 * and DisableAttack switch whether ExternalAttack can hit at all.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;
using AgentBehaviour;

public class MutatedAnimationEvents : MonoBehaviour {

    public ParticleSystem ps;
    public ParticleSystem psSparks;
    public ParticleSystem psShockwave1;
    public ParticleSystem psShockwave2;
    public Transform emitPos;
    public AgentCrowd agentCrowd;

    private Vector3 target;
    private float nextFire;
    private bool attack;

    public void EnableAttack() {
        attack = true;
    }

    public void DisableAttack() {
        attack = false;
    }

    public void ExternalAttack(float _fireStrength, float _fireRate, int _targetID, Transform _sender) {

        // Hits only while attack is enabled and the cooldown has passed. With _fireRate 1.5, a hit
        // at time 10 blocks the next one until after 11.5.
        if (Time.time > nextFire && attack) {
            nextFire = Time.time + _fireRate;
            EventManager.instance.Raise(new HitEvent(_fireStrength, 0f, _targetID, _sender, HitEvent.SenderID.enemy));
        }

    }

    public void CrystalAttackAnimation() {
        target = agentCrowd.targetInfo.targetGameObject.transform.position;
        var emission = ps.emission;
        emission.enabled = true;
        var emission2 = psSparks.emission;
        emission2.enabled = true;
        ps.transform.position = emitPos.position;
        // The emitter travels from emitPos to the target position read above, taking one second;
        // Reset then stops both emitters and returns it to emitPos.
        ps.transform.DOMove(target, 1f).OnComplete(()=> { Reset(); });
        psShockwave1.Play();
        psShockwave2.Play();

        MasterAudio.PlaySound3DAtTransformAndForget("CrystalGrow", transform);

        EventManager.instance.Raise(new CameraShakeEvent(0.3f,0.2f));

    }
	
    public void MutatedRoar() {
	    MasterAudio.PlaySound3DAtTransformAndForget("MutatedRoar", transform);
    }

    private void Reset() {
        var emission = ps.emission;
        emission.enabled = false;
        var emission2 = psSparks.emission;
        emission2.enabled = false;
        ps.transform.position = emitPos.position;
    }
}
