/*
 * Handles damage for a monolith. HitEvents aimed at this object while its collider is enabled
 * lower health, store it through Monolith.SetFloat and start a pulsing red outline. The first hit
 * spawns a pooled healthbar, and LateUpdate, every 0.1 s, hides it once health is back at max and
 * the timeout has passed, and clears the outline a second after the last hit. At zero health the
 * monolith is hidden and Monolith.DoFX and StopAnalyzing run.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

public class MonolithHit : MonoBehaviour {

		
	public Monolith monolith;
	public Collider mCollider;
	public MeshRenderer monolithRenderer;

	public float health;
	public float maxHealth;

	private bool healthbarEnabled;
	private float healthbarTime;
	private float healthbarTimeout = 3f;
	private GameObject healthbar;
	public UIMonolithHealthbar healthbarScript;

	private float updateTickRate = 0.1f;

	private bool redOutlineTimer;
	private float lastShownOutlineTime;

	private float lastUpdateTick;
	
	private void OnEnable()
	{
		EventManager.instance.AddListener<HitEvent>( Hit );
		EventManager.instance.AddListener<MonolithCollectedEvent>( Collected );
	}
	
	private void OnDisable()
	{
		EventManager.instance.RemoveListener<HitEvent>( Hit );
		EventManager.instance.RemoveListener<MonolithCollectedEvent>( Collected );
	}

	private void LateUpdate()
	{
		if ( !healthbarEnabled ){
			return;
		}


		if( ( Time.time > ( lastUpdateTick + updateTickRate ) ) ){
			lastUpdateTick = Time.time;

			// Hiding needs both the 3 s timeout and health equal to maxHealth, so a damaged
			// monolith keeps its bar shown.
			if( Time.time > healthbarTime && health == maxHealth ){
				healthbar.SetActive(false);
				healthbarEnabled = false;
			}
			
			// E.g. last hit at 5.0 s: the outline is cleared at the first tick after 6.0 s.
			if( redOutlineTimer && Time.time > lastShownOutlineTime+1f ){
				DOTween.Kill(monolithRenderer.gameObject.GetInstanceID()+"outlineAttackTween", false);
				 monolithRenderer.material.SetFloat( "_outline" , 0f);
				redOutlineTimer = false;
			}			
			
		}

	}

	public void Hit( float _strength, Transform _sender, RankingSystem _rankingSystem )
	{
		// Wraps a direct call as a HitEvent addressed to this object's instance ID, so both paths
		// go through the same checks.
		Hit( new HitEvent( _strength, 0f, gameObject.GetInstanceID(), _sender, HitEvent.SenderID.none, _rankingSystem ) );
	}

	private void Hit( HitEvent _event ){
		if( _event.colliderID == gameObject.GetInstanceID() && mCollider.enabled ){
			health-=_event.strength;
			
			monolith.SetFloat( "_Health" , health );
			
			
			
			// The looping outline tween starts once per burst of hits; later hits only refresh
			// lastShownOutlineTime.
			if( !redOutlineTimer ){
				monolithRenderer.material.DOFloat( 0.1f, "_outline", 0.2f ).SetLoops( -1, LoopType.Yoyo).SetId(monolithRenderer.gameObject.GetInstanceID()+"outlineAttackTween");
			}
			monolithRenderer.material.SetColor("_outlineColor", new Color( 0.6666667f, 0.23529412f, 0.19607843f ) );
			lastShownOutlineTime = Time.time;
			redOutlineTimer = true;
			
			
			if( health <= 0 ){
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("monolithdestroyed");
				mCollider.enabled = false;
				monolith.monolithGo.SetActive(false);

				//HUD Deactivate
				if( healthbar != null ){
					// Hides the bar rather than despawning it.
					GetHealthbar(false);
				}
								
				monolith.DoFX();
				monolith.StopAnalyzing();

			}else{
				// The first damaging hit creates the bar; later hits show it again if hidden and
				// extend its timeout.
				if( healthbar == null ){
					CreateHealthbar();
				}else{
					if( !healthbarEnabled ){
						GetHealthbar(true);
						healthbarEnabled = true;
					}
					healthbarTime = Time.time+healthbarTimeout;
				}

			}
		}
	}

	private void Collected(MonolithCollectedEvent _event){
		if( healthbar != null ){
			// Any MonolithCollectedEvent despawns this bar, whichever monolith raised it.
			PoolManager.Pools["UI"].Despawn( healthbar.transform );
		}
	}

	public void CreateHealthbar(){
		var healthbarAsset = PoolManager.Pools["UI"].Spawn( PoolManager.Pools["UI"].prefabs["monolithHealthbar"], transform.position, Quaternion.identity );
		healthbar = healthbarAsset.gameObject;
		var healthbarUI = GameObject.Find("unitHealthbars");
		healthbarAsset.SetParent(healthbarUI.transform, false);
		healthbarScript = healthbarAsset.GetComponent<UIMonolithHealthbar>();
		// Hands the bar this object's collider and MonolithHit.
		healthbarScript.Activate( this.mCollider, this.GetComponent<MonolithHit>() );
		healthbarEnabled = true;
		healthbarTime = Time.time+healthbarTimeout;
	}

	public void GetHealthbar( bool _enabled ){
		if( healthbar == null ){
			CreateHealthbar();
		}
		healthbar.SetActive(_enabled);
		healthbarEnabled = _enabled;
		healthbarTime = Time.time+healthbarTimeout;
	}

}
