/*
 * Drives a legacy Animation component for a spawned agent. On the first spawn a coroutine run
 * through Timing picks random walk, attack and death clips, adds them to the component and starts
 * the walk loop; later spawns only reset the flags and restart walking. The walk and attack
 * starters share two flags that stop a clip from restarting while it plays. Once isReady is set,
 * Update, throttled to scanInterval, rescales the walk clip's speed from the crowd component's
 * smoothed speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using AgentBehaviour;

namespace AgentBehaviour
{
public class AgentAnimations : MonoBehaviour {

	public Agent agent;
	public Animation animator;

	private string walkAnimation;
	private string attackAnimation;

	[System.Serializable]
	public class AnimationGroup
	{
		public AnimationClip animation;
		public float animationDefaultSpeed = 1f;
	}

	public List<AnimationGroup> walkAnimations = new List<AnimationGroup>();
	public List<AnimationGroup> attackAnimations = new List<AnimationGroup>();
	public List<AnimationGroup> deadAnimations = new List<AnimationGroup>();
	public bool playAttackAnimationsQueued = false;

	public int selectedWalkAnimation = 0;
	public int selectedDeadAnimation = 0;
	public int selectedAttackAnimation = 0;

	public bool startAttackFromRandomPosition = true;
	public bool startWalkFromRandomPosition = true;
	public bool chooseRandomAttackAnimation = true;

	private float nextScan;
	float scanInterval = 0.5f;
	private bool firstTimeSetup = true;
	private bool isReady;
	bool isAttackAnimationPlaying;
	bool isWalkAnimationPlaying;
	
	/// <summary>
	/// Setup clears firstTimeSetup only at its end, so later spawns reuse the clips it already
	/// added.
	/// </summary>
	private void OnSpawned(){
	
		if(firstTimeSetup){
			Timing.RunCoroutine(Setup()); 
		}
		else
		{
			isAttackAnimationPlaying = false;
			isWalkAnimationPlaying = false;
			animator.wrapMode = WrapMode.Loop;
			StartWalkAnimation(); 
		}
	}

	IEnumerator<float> Setup() {

		// This null check encloses the whole body. With no animator nothing is added and
		// firstTimeSetup stays true, so the next spawn runs Setup again.
		if(animator != null){
		
			// Random.Range with ints excludes the upper bound, so each index is valid when its
			// list is non-empty; an empty list gives 0, and that clip is then never read.
			int _rndWalkAnim = Random.Range(0, walkAnimations.Count);
			int _rndAttackAnim = Random.Range(0, attackAnimations.Count);
			int _rndDeadAnim = Random.Range(0, deadAnimations.Count);
			
			selectedWalkAnimation = _rndWalkAnim;
			if(chooseRandomAttackAnimation)
				selectedAttackAnimation = _rndAttackAnim;
			else
				selectedAttackAnimation = 0;
			selectedDeadAnimation = _rndDeadAnim;
			
			if(walkAnimations.Count>0){
				// Clips are keyed by ToString(), the same key the start methods use to index the
				// component, so those names must match.
				animator.AddClip(walkAnimations[_rndWalkAnim].animation, walkAnimations[_rndWalkAnim].animation.ToString());
			yield return 0f;
		}

		if(attackAnimations.Count > 0){

			// Every attack clip is added when attacks are queued or not chosen at random, because
			// queued playback and StartAttackAnimationFromIndex can reach any of them.
			if(!playAttackAnimationsQueued){

				if(chooseRandomAttackAnimation)
					animator.AddClip(attackAnimations[_rndAttackAnim].animation, attackAnimations[_rndAttackAnim].animation.ToString());
				else
					for(int i = 0; i < attackAnimations.Count; i++)
						animator.AddClip(attackAnimations[i].animation, attackAnimations[i].animation.ToString());
			}
			else{
				for(int i = 0; i < attackAnimations.Count; i++){
					animator.AddClip(attackAnimations[i].animation, attackAnimations[i].animation.ToString());
				}
			}
				
			yield return 0f;
		}

		if(deadAnimations.Count > 0)
		{
			animator.AddClip(deadAnimations[_rndDeadAnim].animation, deadAnimations[_rndDeadAnim].animation.ToString());
		}

		animator.wrapMode = WrapMode.Loop;

		isAttackAnimationPlaying = false;
		isWalkAnimationPlaying = false;
		StartWalkAnimation();

		firstTimeSetup = false;
		}
	}

	public void StopAnimation(){

		if(animator != null){
				isWalkAnimationPlaying = false;
				isAttackAnimationPlaying = false;
				animator.Stop();
			}
	}

	public void StartWalkAnimation(){

		if(animator != null && walkAnimations.Count > 0 && !isWalkAnimationPlaying){

			StopAnimation();
			
			isAttackAnimationPlaying = false;
			isWalkAnimationPlaying = true;
			walkAnimation = walkAnimations[selectedWalkAnimation].animation.ToString();
			
		    if(startWalkFromRandomPosition)
		        animator[walkAnimation].time = Random.Range(0f, animator[walkAnimation].length);
		    else
		        animator[walkAnimation].time = 0f;

			
			animator.Play(walkAnimation);
			// This starting speed is replaced by Update's movement-based value at the next scan,
			// since isReady is now true.
			animator[walkAnimation].speed = agent.GetOriginalFloat("_MoveSpeed");
			isReady = true;
		}
	}


	public void StartAttackAnimation(){

		if(animator != null && attackAnimations.Count > 0 && !isAttackAnimationPlaying){
		    
			StopAnimation();
			
			isAttackAnimationPlaying = true;
			isWalkAnimationPlaying = false;
			attackAnimation = attackAnimations[selectedAttackAnimation].animation.ToString();
			
			if(startAttackFromRandomPosition)
				animator[attackAnimation].time = Random.Range(0f, animator[attackAnimation].length);
				
			// Queued mode switches the component to play once and lines up every attack clip with
			// CompleteOthers; the Loop wrap mode is set again only in OnSpawned and Setup.
			if(playAttackAnimationsQueued){
				
				for(int i = 0; i < attackAnimations.Count; i++){
					animator.wrapMode = WrapMode.Once;
					animator.PlayQueued(attackAnimations[i].animation.ToString(), QueueMode.CompleteOthers);
				}
			}
			else
				animator.Play(attackAnimation);				
		}
	}
	
	/// <summary>
	/// Has no playing guard, so it always restarts. _index must lie within attackAnimations, and
	/// its clip must have been added in Setup.
	/// </summary>
	public void StartAttackAnimationFromIndex(int _index){
		
		if(animator != null && attackAnimations.Count > 0){
				    
			StopAnimation();
			
			isAttackAnimationPlaying = true;
			isWalkAnimationPlaying = false;
			attackAnimation = attackAnimations[_index].animation.ToString();
			animator.Play(attackAnimation);				
		}
	}

	public void Update(){

		if(Time.time > nextScan){
			nextScan = Time.time + scanInterval;
			
			if(!isReady){
				
				return;
			}

			if(!isAttackAnimationPlaying){

			if(animator != null && agent != null){
				// Example: a smoothed crowd speed of 2 with animationDefaultSpeed 0.5 gives a
				// playback speed of 1.
				if(animator[walkAnimation]){
					   animator[walkAnimation].speed = agent.agentCrowd.velocityMagnitude * walkAnimations[selectedWalkAnimation].animationDefaultSpeed;
				}
				}
			}
			}
	}
}
}
