/*
 * Drives the monolith scan. LanderLandedEvent registers this instance in the temp DB and reads its
 * health. An AnalyzeMonolithEvent opens the scanner, spawns a HUD timer and starts Timer and
 * CrewCheck. Timer counts down the DB research time and records which third has passed, while
 * CrewCheck pauses the scan if the crew member dies or goes inactive. A later event resumes it
 * with only completed thirds kept, and on completion the monolith is hidden, the crew is sent back
 * to the lander and MonolithCollectedEvent is raised.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine.UI;
using PathologicalGames;

public class Monolith : MonoBehaviour {
	
	[Header("DB")]
	public string ID = "MONOLITH";
	public string dbSystemID = "DBGlobal";
	public string dbSystemTempID = "DBBuildingsTemp";


	public string instanceID;
	public int instanceIDINT;
	public MonolithHit monolithHit;

	public GameObject monolithScanner;
	public Animation scannerAnimator;

	public Color monolithGroundColor;
	public int materialIndex;

	public MeshRenderer monolithGround;

	public CrewMemberFSM crew;
	public float analyzeTime;
	private float originalAnalyzeTime;
	/// <summary>
	/// 0 until a third of the time has passed, 1 in the middle third, 2 in the last; pause and
	/// resume round progress down to this many thirds.
	/// </summary>
	private int currentTimePart;
	private int timeSplit = 3;

	private MonolithHUD monolithHud;
	public GameObject uiTimer;
	private GameObject uiTimerInstance;
	private Image uiTimerProgressbar;

	public GameObject monolithGo;

	public GameObject crewTarget;

	private List<Rigidbody> enemyRigids = new List<Rigidbody>();

	
	public LensFlare monolithFlare;
	public ParticleSystem monolithFire;
	
	public bool isAnalyzing;
	/// <summary>
	/// Kept so StopAnalyzing can stop this exact Timer instance.
	/// </summary>
	private IEnumerator timerCoroutine;
	/// <summary>
	/// Freezes the Timer countdown and makes the next AnalyzeMonolithEvent resume instead of
	/// starting over.
	/// </summary>
	private bool pauseAnalyzing;

	private void OnEnable()
	{
		EventManager.instance.AddListener<AnalyzeMonolithEvent>( AnalyzeMonolith );
		EventManager.instance.AddListener<LanderLandedEvent>( Setup );
		EventManager.instance.AddListener<OnGameIsReady>( CheckMonolith );
		EventManager.instance.AddListener<SpeedUpAnalyzeEvent>(SpeedUpEvent);
	}
	
	private void OnDisable()
	{
		EventManager.instance.RemoveListener<AnalyzeMonolithEvent>( AnalyzeMonolith );
		EventManager.instance.RemoveListener<LanderLandedEvent>( Setup );
		EventManager.instance.RemoveListener<OnGameIsReady>( CheckMonolith );
		EventManager.instance.RemoveListener<SpeedUpAnalyzeEvent>(SpeedUpEvent);
	}

	private void Start(){
		// Deactivating runs OnDisable, so a skirmish monolith also stops listening to every event.
		if ( LevelName.Instance.skirmishMode ){
			gameObject.SetActive(false);
		}

		// sharedMaterials edits the shared material, so every renderer using it gets this colour.
		monolithGround.sharedMaterials[materialIndex].SetColor("_MainColor", monolithGroundColor);
	}

	void Setup( LanderLandedEvent _event )
	{
		instanceIDINT = gameObject.GetInstanceID();
		instanceID = instanceIDINT.ToString();
		// Registers under the instance ID string so GetFloat and SetFloat address this monolith's
		// own copy, while GetOriginalFloat reads the base entry for ID.
		DBSystemManager.Instance.RegisterToTempSystem(dbSystemID, dbSystemTempID, ID, gameObject.GetInstanceID().ToString(), gameObject);
		monolithHit.health = GetFloat( "_Health" );		
		monolithHit.maxHealth =  GetOriginalFloat( "_Health" );
		
	}
	
	void CheckMonolith( OnGameIsReady _event )
	{
		if ( LevelName.Instance.skirmishMode ) {
			return;
		}
		
		// If the level profile already marks the monolith as done, it is hidden and can no longer
		// be hit.
		if (ProfileManager.Instance.GetLevelInformation(LevelName.Instance.levelID).monolithOK) {
			monolithGo.SetActive(false);
			monolithHit.mCollider.enabled = false;
		}
	}

	private void AnalyzeMonolith( AnalyzeMonolithEvent _event )
	{
		// Replaced on every event, so CrewCheck watches whoever triggered the latest start or
		// resume.
		crew = _event.crew;
		if ( !pauseAnalyzing ){
			monolithScanner.SetActive(true);
			scannerAnimator.Play("MonolithScanAnimationOpen");
			MasterAudio.PlaySound3DAtTransformAndForget("MonolithScanActivate",monolithScanner.transform);
			 
			// Needs an object named unitHealthbars to parent the HUD timer under.
			var uiObject = GameObject.Find("unitHealthbars");
			uiTimerInstance = Instantiate( uiTimer, transform.position, Quaternion.identity );
			uiTimerInstance.transform.SetParent( uiObject.transform, false );
			monolithHud = uiTimerInstance.GetComponent<MonolithHUD>();
			monolithHud.target = monolithScanner.transform;
			uiTimerProgressbar = monolithHud.progressBar;
			analyzeTime = GetFloat( "_ResearchTime" );
			originalAnalyzeTime = analyzeTime;
			uiTimerProgressbar.fillAmount = 0;
			// Every bar tween here uses the id monolithTween so pause, kill and speed-up can reach
			// it by id.
			uiTimerProgressbar.DOFillAmount( 1f, analyzeTime ).SetId("monolithTween").SetEase( Ease.Linear );
			timerCoroutine = Timer();
			StartCoroutine( timerCoroutine );
			StartCoroutine( CrewCheck() );
		}else{
			ResumeAnalyzing();
			StartCoroutine( CrewCheck() );
		}
		
	}

	private IEnumerator CrewCheck(){

		CrewHit _crewHit = crew.gameObject.GetComponent<CrewHit>();
		while( isAnalyzing ){
			// Runs each frame; a dead, inactive or destroyed crew member pauses the scan, and
			// because PauseAnalyzing clears isAnalyzing the loop then ends.
			if( _crewHit.crew.GetFloat("_Health") <= 0f || !crew.gameObject.activeSelf || !crew ){
				PauseAnalyzing();
			}
			yield return null;

		}

	}

	private IEnumerator Timer(){
		// With 30 s total: above 20 s left the part stays 0, between 10 and 20 it is 1, between 0
		// and 10 it is 2, and at exactly 20 or 10 the previous value is kept.
		while( analyzeTime > 0f ){
			if( !pauseAnalyzing ){
				analyzeTime -= Time.deltaTime;
				if( analyzeTime > originalAnalyzeTime/timeSplit*1f && analyzeTime < originalAnalyzeTime-originalAnalyzeTime/timeSplit*1f ){
					currentTimePart = 1;
				}else if (analyzeTime > 0f && analyzeTime < originalAnalyzeTime/timeSplit*1f){
					currentTimePart = 2;
				}
			}
			yield return null;
		}
		// Reached once analyzeTime drops to zero or below, including after a speed-up overshoots.
		monolithHit.mCollider.enabled = false;
		isAnalyzing = false;
		uiTimerInstance.gameObject.SetActive(false);
		LevelManager.Instance.monolithOK = true;
		scannerAnimator.Play("MonolithScanAnimationClose");
		var explosion = PoolManager.Pools["Particles"].prefabs["ExplosionMonolithScan"];
		PoolManager.Pools["Particles"].Spawn(explosion,monolithScanner.transform.position,explosion.transform.rotation);
		monolithGo.SetActive(false);

		// Sends the crew automatically to the lander building's centre.
		var crewSelection =  new CrewDistributionSystem.Selection( crew.gameObject.transform );
		var target = new CrewDistributionSystem.Target(
			false,
			false,
			true,
			false,
			false,
			BuildManager.Instance.landerBuildingInfo.building,	
			BuildManager.Instance.landerBuildingInfo.building.prop.centerObject.transform.position,
			BuildManager.Instance.landerBuildingInfo.go );			
		CrewDistributionSystem.Instance.SendCrewAutomatic( crewSelection, target );

		EventManager.instance.Raise( new MonolithCollectedEvent() );
		EventManager.instance.Raise( new AchievementEvent("ACH_ALLMONOLITHS",false ));

	}

	public void StopAnalyzing(){
		// false kills the tween without completing it, so the bar stays where it was.
		DOTween.Kill("monolithTween",false);
		if( timerCoroutine != null ){
			StopCoroutine( timerCoroutine );
		}

		isAnalyzing = false;
		if( uiTimerInstance != null ){
			uiTimerInstance.gameObject.SetActive(false);
		}
		BuildManager.Instance.HideMonolithConstructionSite( gameObject.GetInstanceID(), transform, GetComponent<Collider>().bounds );
		EventManager.instance.Raise( new MonolithLostEvent() );
	}

	public void PauseAnalyzing(){
		DOTween.Pause("monolithTween");
		pauseAnalyzing = true;
		isAnalyzing = false;
		// E.g. with currentTimePart 1 the bar animates to 1/3 in 0.2 s, dropping any progress past
		// the first third.
		var newTimePart = 1f/timeSplit*currentTimePart;
		uiTimerProgressbar.DOFillAmount( newTimePart, 0.2f ).SetId("monolithTween").SetEase( Ease.Linear );
		monolithHud.Pause();
	}

	public void ResumeAnalyzing(){

		// E.g. 30 s total and part 1: analyzeTime becomes 30 - 10 = 20 and the bar restarts at
		// 1/3, filling over 20 s. The Timer coroutine is still running and counts on from this
		// value once pauseAnalyzing clears.
		analyzeTime = originalAnalyzeTime-(currentTimePart*(originalAnalyzeTime/timeSplit));
		var newTimePart = 1f/timeSplit*currentTimePart;

		uiTimerProgressbar.fillAmount = newTimePart;
		uiTimerProgressbar.DOFillAmount( 1f, analyzeTime ).SetId("monolithTween").SetEase( Ease.Linear );
		pauseAnalyzing = false;
		isAnalyzing = true;
		monolithHud.Resume();
	}

	public void DoFX(){
		
		Sequence mySequence = DOTween.Sequence();
		// Flare rises to 0.5 over 0.2 s, holds for 2 s, then fades to 0.
		mySequence.Append(DOTween.To(()=> monolithFlare.brightness, x=>  monolithFlare.brightness = x, 0.5f, 0.2f));
 
        mySequence.AppendInterval(2);
       
        mySequence.Append(DOTween.To(()=> monolithFlare.brightness, x=>  monolithFlare.brightness = x, 0f, 0.2f));

		mySequence.Play();
		
		monolithFire.enableEmission = true;
		monolithFire.Play();
		
		var deSpawnParticle = PoolManager.Pools["Particles"].prefabs["ExplosionFSmallGas"];
		var atSpawnPoint = PoolManager.Pools["Particles"].Spawn(deSpawnParticle,monolithGo.transform.position,deSpawnParticle.transform.rotation);
		
		var debris = PoolManager.Pools["Particles"].prefabs["monolithDebris"];
		var debrisSpawn = PoolManager.Pools["Particles"].Spawn(debris,monolithGo.transform.position,debris.transform.rotation);
		debrisSpawn.transform.DOScale(new Vector3( 0.8f, 0.8f, 0.8f ), 0.2f );
	}

	public void OnCollisionEnter( Collision _col )
	{
		// Every rigidbody that touches the monolith is made kinematic, so physics no longer moves
		// it.
		if( _col.rigidbody != null )
		{
			_col.rigidbody.isKinematic = true;
			enemyRigids.Add( _col.rigidbody );
		}
	}
	
	public void SpeedUpEvent(SpeedUpAnalyzeEvent _event){
		if( isAnalyzing ){
			// E.g. 30 s total, 15 s left, speedUpValue 5: analyzeTime becomes 10, the bar jumps to
			// 1 - 10/30 ≈ 0.67 and then fills over 10 s.
			DOTween.Pause("monolithTween");
			analyzeTime -= _event.speedUpValue;
			uiTimerProgressbar.fillAmount = 1f-(analyzeTime*(1f/originalAnalyzeTime));
			uiTimerProgressbar.DOFillAmount( 1f, analyzeTime ).SetId("monolithTween").SetEase( Ease.Linear );
		}
	}
	
	/// <summary>
	/// Reads this monolith's temp copy keyed by instanceID, which Setup fills in, so calls need
	/// Setup to have run first.
	/// </summary>
	public float GetFloat( string _key ){
		return DBSystemManager.Instance.ReturnFloatValue(dbSystemTempID, instanceID, _key);
	}

	public float GetOriginalFloat( string _key ){
		return DBSystemManager.Instance.ReturnFloatValue(dbSystemID, ID, _key);
	}

	public void SetFloat( string _key, float _float ){
		DBSystemManager.Instance.SetFloatValue(dbSystemTempID, instanceID, _key, _float);
	}
	
}
