/*
 * Runs one placeable building's life cycle: construction, activation, hub connection, upgrade,
 * repair, infirmary add-on and selling. Live stats such as health and crew need come from a
 * per-instance entry in the temp DB, keyed by instanceIDSTRING. Base stats for the current level
 * come from the global DB, keyed by dataID[currentLevel]. ActivateBuilding (or Start for landers)
 * must register that entry before anything calls GetFloat. Construction and upgrades run as timed
 * tweens and coroutines that end in Setup or UpgradeDone. Those in turn raise EnableBuildingEvent
 * or DisableBuildingEvent, which every Building receives and filters by instanceIDINT.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Building : MonoBehaviour
{
	/// <summary>
	/// Hub that supplies this building's energy; null means unpowered, which shows the noEnergy
	/// icon. For a hub it points at its own Hub component.
	/// </summary>
	public Hub connectedHub;
	public BuildingHit buildingHit;
	public BuildingHUD buildingHUD;
	/// <summary>
	/// Ground layers used by the downward raycasts that find where construction and upgrade
	/// animations end.
	/// </summary>
	public LayerMask layerMask;
	/// <summary>
	/// Layers searched by the OverlapSphere in Setup when looking for a hub to connect to.
	/// </summary>
	public LayerMask layerMaskHub;

	// Referenzen
	public GameObject cableGenerator;
	/// <summary>
	/// Spawned cable object; BuildCable destroys and replaces it, Setup only creates it when none
	/// exists.
	/// </summary>
	public GameObject cableGeneratorInstance;
	public RankingSystem rankingSystem;
	public FPSControllerSetup fpsControllerSetup;

	[Header("DB")]
	public string dbSystemID = "DBGlobal";
	public string dbTempSystemID = "DBBuildingsTemp";

	[Header("Crew")]
	public int currentLevel;
	public int currentCrewCount;
	public bool crewIncoming;

	[Header("Types")]
	public bool isDefence;
	public bool isProduction;
	public bool isTechcenter;
	public bool isArmory;
	public bool isExtractor;
	public bool isSuperweapon;
	public bool isLander;
	public bool isHub;
	public bool isInfirmary;
	public bool isWall;
	public bool isUplink;

	[Header("States")]
	public bool isEnabled;
	public bool isBuilded;
	public bool isBuilding;
	public bool isRepairing;
	public bool isUpgrading;
	public bool isSelling;
	public bool isMinigunInstalled;
	public bool isMortarInstalled;
	public bool isPrismaInstalled;
	public bool isTeleportInstalled;
	public bool isMinesInstalled;
	public bool isRepairDoneActive;

	/// <summary>
	/// One DB record ID per level, indexed like levels; dataID[0] also names the building in
	/// BuildManager's list and events.
	/// </summary>
	public string[] dataID;
	/// <summary>
	/// Key of this building's temp DB entry, the text form of instanceIDINT; it changes when an
	/// upgrade swaps the model.
	/// </summary>
	public string instanceIDSTRING;
	public int instanceIDINT;
	public HitEvent.SenderID senderID;

	[System.Serializable]
	public class Properties
	{
		public GameObject centerObject;
		public GameObject explosion;
		public GameObject buildParticles;
		public GameObject damagedParticles;
		[SoundGroupAttribute] public string explosionSFX;
	}

	public Properties prop = new Properties();

	[System.Serializable]
	public class localLevel
	{
		public List<GameObject> go;
		public List<Material> matGo;
		public MeshRenderer meshRenderer;
	}
	/// <summary>
	/// One entry per upgrade level; go[0] is the model object whose instance ID, collider and layer
	/// the code works with.
	/// </summary>
	public List<localLevel> levels = new List<localLevel>();

	// UI
	public GameObject uiInfoIcons;
	public UIBuildingInfoIcons uiInfoIconScript;
	public UIWarningIndicator warningIndicator;
	public bool ringMenuOpen;

	/// <summary>
	/// Lets Setup raise OnBuildComplete only on its first completed run per instance.
	/// </summary>
	private bool firstTimeBuild = true;
	private GameObject bldParticles;
	private Collider bldCollider;
	/// <summary>
	/// Rise animation from ConstructionAnimation; Setup checks it so it does not finish the build
	/// while it is still playing.
	/// </summary>
	private Tween constructionTween;

	public GameObject infirmary;
	public bool infirmaryBuilding;

	/// <summary>
	/// Set once a cable has been generated, so Setup and BuildCable do not create a second one.
	/// </summary>
	public bool cableAvailable;

	/// <summary>
	/// The enable, disable and perk handlers are global broadcasts, so each handler compares the
	/// event ID with instanceIDINT or reacts to every perk update.
	/// </summary>
	private void OnEnable(){
		EventManager.instance.AddListener<DisableBuildingEvent>(DisableBuilding);
		EventManager.instance.AddListener<EnableBuildingEvent>(EnableBuilding);
		EventManager.instance.AddListener<OnPerkUpdate>(CheckBarrierPerk);
	}

	private void OnDisable(){
		EventManager.instance.RemoveListener<DisableBuildingEvent>(DisableBuilding);
		EventManager.instance.RemoveListener<EnableBuildingEvent>(EnableBuilding);
		EventManager.instance.RemoveListener<OnPerkUpdate>(CheckBarrierPerk);
	}
	
	private void Start()
	{
		// instanceID
	
		if (!isSuperweapon){
			// The instance ID of the level-0 model, not of this object, becomes the DB key;
			// superweapons use their own GameObject instead.
			instanceIDINT = levels[0].go[0].GetInstanceID();
			instanceIDSTRING = instanceIDINT.ToString();
		}else{
			instanceIDINT = gameObject.GetInstanceID();
			instanceIDSTRING = instanceIDINT.ToString();
		}

		// wenn bei den Levels keine meshRenderer zugewiesen wurden, dann versuche unter dem main-GameObject zu finden
		if (levels[0].meshRenderer == null && levels[0].go[0] != null){
			MeshRenderer meshRenderLocal = levels[0].go[0].GetComponent<MeshRenderer>();
			if (meshRenderLocal != null){
				levels[0].meshRenderer = meshRenderLocal;
			}else{
				// Falls back to the first MeshRenderer found among the model's children when the
				// root has none.
				MeshRenderer[] meshRenderer = levels[0].go[0].GetComponentsInChildren<MeshRenderer>();
				levels[0].meshRenderer = meshRenderer[0];
			}
		}

		// Lander-Building setup
		if (isLander){
			// buildingHit
			buildingHit = levels[currentLevel].go[0].GetComponent<BuildingHit>();

			// HUD

			Transform t = PoolManager.Pools["UI"].Spawn(PoolManager.Pools["UI"].prefabs["buildingHUD"], transform.position, Quaternion.identity);
			GameObject unitHealthbars = GameObject.Find("unitHealthbars");
			t.SetParent(unitHealthbars.transform, false);
			buildingHUD = t.GetComponent<BuildingHUD>();
			buildingHUD.Setup(this);
	
			// register @ DB
			DBSystemManager.Instance.RegisterToTempSystem(dbSystemID, dbTempSystemID, dataID[currentLevel], instanceIDSTRING, gameObject);
		}
	}

	/// <summary>
	/// Entry point after placement: registers the DB entry, spawns the HUD and then either animates
	/// construction or, with _noAnimation, finishes at once through Setup. Registration must come
	/// first because the info icon's build time and all later GetFloat calls read it.
	/// </summary>
	public void ActivateBuilding(bool _noAnimation){

		// instanceID
		instanceIDINT = levels[0].go[0].GetInstanceID();
		instanceIDSTRING = instanceIDINT.ToString();

		// register @ DB
		DBSystemManager.Instance.RegisterToTempSystem(dbSystemID, dbTempSystemID, dataID[0], instanceIDSTRING, gameObject);

		
		// Marks the building as under construction until Setup clears it.
		isBuilding = true;

		// buildingHit
		buildingHit = levels[0].go[0].GetComponent<BuildingHit>();

		// HUD

		Transform t = PoolManager.Pools["UI"].Spawn(PoolManager.Pools["UI"].prefabs["buildingHUD"], transform.position, Quaternion.identity);
		GameObject unitHealthbars = GameObject.Find("unitHealthbars");
		t.SetParent(unitHealthbars.transform, false);
		buildingHUD = t.GetComponent<BuildingHUD>();
		buildingHUD.Setup(this);
		
		// Material assignment
		buildingHit.AssignMaterialInstance(0);

		// Hub-Fix => Hubs nicht neu bauen müssen, aber diese sollen direkt während des Aufbaus mit anderen Gebäuden verbunden werden
		if (isHub && currentLevel > 0){
			// A hub placed at a higher level gets the previous-to-current model swap right away;
			// for example currentLevel 1 runs InstantUpgrade(0, 1).
			int _oldLevel = currentLevel - 1;
			InstantUpgrade(_oldLevel, currentLevel);
		}

		if (!_noAnimation){
			// Create the Construction Site
			ConstructionAnimation();

			// Construction HUD Element erstellen
			UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.build, GetOriginalFloat("_BuildTime"));
		
			// play sound
			MasterAudio.PlaySound3DAtTransformAndForget("BuildBuilding", transform);
		}else{
			Setup();
		}
	}

	/// <summary>
	/// Sinks the current model below the ground by its collider height and tweens it back up over
	/// the level's _BuildTime, showing a construction site and build particles meanwhile. Setup
	/// runs when the tween completes.
	/// </summary>
	private void ConstructionAnimation()
	{
		// Collider und Position des Bauteils abfragen
		bldCollider = levels[currentLevel].go[0].gameObject.GetComponent<Collider>();
		
		// Bounds are read while the model still stands at its placed position; the construction
		// site and particles are placed from them.
		Bounds _b = bldCollider.bounds;
		
		RaycastHit _hit;
		// Casts from 10 units above the pivot, up to 100 units down, so the ground is found even
		// when the pivot sits slightly below it. With no hit the base stays at y = 0.
		Vector3 _raycastPos = new Vector3(transform.position.x, transform.position.y + 10, transform.position.z);
		Vector3 _raycastBasePosition = new Vector3(0, 0, 0);
		
		// Kollisionspunkt finden und markieren
		if (Physics.Raycast(_raycastPos, -Vector3.up, out _hit, 100f, layerMask)){
			_raycastBasePosition = _hit.point;
		}

		// Setze den Construction-Site in Position

		BuildManager.Instance.CreateConstructionSite(instanceIDINT, dataID[currentLevel], transform, _b, this);

		// BuildParticles spawnen

		if (prop.buildParticles != null){
			Vector3 _particlePosition = _b.center;
			// Particles are grouped under a "_Particles" object below "_DB", which is created on
			// first use.
			bldParticles = (GameObject)Instantiate(prop.buildParticles, _particlePosition, prop.buildParticles.transform.rotation);
			GameObject dbObject = GameObject.Find("_DB");	
			GameObject particlesGroup = GameObject.Find("_Particles");
			if (particlesGroup == null){
				particlesGroup = new GameObject("_Particles");
				particlesGroup.transform.parent = dbObject.transform;
			}
			bldParticles.transform.parent = particlesGroup.transform;
		}

		// Gebäude in den Untergrund verschieben und der tween nach oben starten
		if (bldCollider.GetType() == typeof(BoxCollider)){
			BoxCollider bldboxCollider = levels[currentLevel].go[0].GetComponent<BoxCollider>();
			levels[currentLevel].go[0].gameObject.transform.position = new Vector3(levels[currentLevel].go[0].gameObject.transform.position.x, _raycastBasePosition.y - bldboxCollider.size.y, levels[currentLevel].go[0].gameObject.transform.position.z);
		}
		else if (bldCollider.GetType() == typeof(CapsuleCollider)){
			CapsuleCollider bldCapsuleCollider = levels[currentLevel].go[0].GetComponent<CapsuleCollider>();
			levels[currentLevel].go[0].gameObject.transform.position = new Vector3(levels[currentLevel].go[0].gameObject.transform.position.x, _raycastBasePosition.y - bldCapsuleCollider.height, levels[currentLevel].go[0].gameObject.transform.position.z);
		}

		// Den Tween starten und am Ende vernünftig aufräumen
		
		constructionTween = levels[currentLevel].go[0].gameObject.transform.DOMoveY(_raycastBasePosition.y, GetOriginalFloat("_BuildTime")).SetUpdate(false).OnComplete(() =>
        {
			Setup();
        });
	}

	/// <summary>
	/// Finishes construction, or re-activation after ActivateBuilding(true): sets layers, enables
	/// the collider, hides the construction site, connects to the nearest powered hub, spawns a
	/// cable and picks the status for crew and energy. Upgrades and repairs have their own
	/// completion paths, so the whole body is skipped while either is in progress.
	/// </summary>
	public void Setup(){

		// Calls that arrive while the rise tween is still playing are ignored; the tween's
		// completion callback calls Setup again afterwards.
		if (constructionTween != null && constructionTween.IsPlaying()){
			return;
		}

		if (firstTimeBuild){
			firstTimeBuild = false;
			EventManager.instance.Raise(new OnBuildComplete(instanceIDINT, dataID[0]));
		}

		// fix für Upgrades
		if (isUpgrading == false && isRepairing == false){


			// setze das Layer, Fix um das Upgrade wird das falsche gesetzt
			if (gameObject.layer != LayerMask.NameToLayer("Lander") && gameObject.layer != LayerMask.NameToLayer("Hub")) {
				// Lander and hub layers are kept; every other building moves to "Buildings", on
				// both the root and the current model.
				gameObject.layer = LayerMask.NameToLayer("Buildings");
				levels[currentLevel].go[0].layer = LayerMask.NameToLayer("Buildings");
			}
			// Runs after the layer reset so that an extractor with the BARRIER perk ends up on the
			// invisible layer.
			CheckBarrierPerk(new OnPerkUpdate());
				
			// entferne den ConstructionSite
			isBuilding = false;

			// Collider aktivieren
			if (bldCollider == null){
				bldCollider = levels[currentLevel].go[0].gameObject.GetComponent<Collider>();
			}

			bldCollider.enabled = true;

			// Hide the particle effect
			if (bldParticles != null){
				bldParticles.GetComponent<ParticleSystem>().Stop();
			}
			
			// Hide the construction site
			if (!isBuilded){
				Bounds _b = bldCollider.bounds;

				if (!isLander){
					BuildManager.Instance.HideConstructionSite(instanceIDINT, transform, _b, this);
				}
				isBuilded = true;
			}

			// Connect to the next hub
			if ((connectedHub == null && isHub == false) && dataID[0].Contains("MAIN") == false){
				// Picks the nearest hub collider within 20 units whose Hub still has positive
				// localEnergy and lies within the global _HubRadius. For example, hubs at 8 and 12
				// units with energy 0 and 5 choose the one at 12. The hub is read from the
				// collider's parent.
				Collider[] _c = Physics.OverlapSphere(prop.centerObject.transform.position, 20, layerMaskHub);

				float _distanceToHub = 1000;
				Hub _h = null;
				for (var i = 0; i < _c.Length; i++){
					float _distHub = Vector3.Distance(prop.centerObject.transform.position, _c[i].gameObject.transform.position);
					if (_distHub < _distanceToHub){

						Hub _hub = _c[i].transform.parent.GetComponent<Hub>();
						if (_hub.localEnergy > 0 && _distHub <= DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "HUB", "_HubRadius")){
							_distanceToHub = _distHub;
							_h = _hub;
						}
					}
				}

				connectedHub = _h;

				if (connectedHub != null){
					connectedHub.buildingList.Add(this);

					// Connecting uses up this building's _EnergyConsumption from the hub;
					// SellBuilding gives it back.
					connectedHub.localEnergy = connectedHub.localEnergy - (int)GetFloat("_EnergyConsumption");  
				}
			}

			if (connectedHub != null && cableGeneratorInstance == null && cableAvailable == false && isWall == false && cableGenerator != null){
				cableGeneratorInstance = (GameObject)Instantiate(cableGenerator, transform.position, Quaternion.identity);
				SplineCableGenerator _cableGenerator = cableGeneratorInstance.gameObject.GetComponent<SplineCableGenerator>();
				_cableGenerator.GenerateCable(this);
				cableAvailable = true;
			}

			// Falls ein Hub gebaut wird => diesen direkt activieren
			if (isHub){
				connectedHub = GetComponent<Hub>();
			}


			// A crew below _CrewRequired blocks activation even with power; hubs need no crew.
			if (currentCrewCount < GetFloat("_CrewRequired") && isHub == false){	
				UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.noCrew, 0);
			}
			else if (isHub == false && connectedHub != null && isLander == false){
				isEnabled = true;

				// All HUD flags are cleared once the building is fully running.
				buildingHUD.SetHUD(false, false, false, false);

				UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.none, 0);

				// Licht aktivieren
				if (LevelManager.Instance.levelProperties.enableLights){
					EventManager.instance.Raise(new EnableLightsEvent(instanceIDINT));
				}


				if (isDefence){
					MasterAudio.PlaySound3DAtTransformAndForget("EnableBuilding", transform, 1f);
				}

				// für den TechManager merken, wenn er aktiviert wurde
				if (isTechcenter){
					// Only the most recently enabled tech center is kept by TechManager2.
					TechManager2.Instance.techcenterBuilding = this; // kann falsch sein => nur den letzten gebauten Techcenter kennen
				}

				//für Satellitenwaffen
				if (isArmory){
					SuperweaponManager.Instance.superweaponBuilding = this;
					EventManager.instance.Raise(new UnlockSpecialWeaponsEvent(string.Empty));
				}

				// Event für alle anderen Skripte
				EventManager.instance.Raise(new EnableBuildingEvent(instanceIDINT, dataID[currentLevel]));
			}
			else{

				if (isHub == false && connectedHub == null){

					if (isLander){
						// A lander without a hub is still treated as ready; it signals with ID -1
						// instead of its own ID.
						BuildManager.Instance.prop.mainBldReady = true;

						EventManager.instance.Raise(new EnableBuildingEvent(-1, dataID[currentLevel]));
					}else if (!isWall){
						UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.noEnergy, 0);
					}
				}else if (isHub){
					EventManager.instance.Raise(new EnableBuildingEvent(instanceIDINT, dataID[currentLevel]));
				}
			}
		}

	}
	
	/// <summary>
	/// Reacts only to events carrying this building's ID. A sold hub (isHubSelled) cuts the power
	/// link; otherwise a crewless normal building shows noCrew, or noCrewResearch with the
	/// remaining research time when it is a researching tech center.
	/// </summary>
	private void DisableBuilding(DisableBuildingEvent _event){	
		if (_event.id == instanceIDINT){
			isEnabled = false;

			if (isHub == false && _event.isHubSelled == true){
				connectedHub = null;
				UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.noEnergy, 0);
			}
			else if (isWall == false && isLander == false && isHub == false && currentCrewCount == 0){
				// bei den Gebäuden, welche keine Crew mehr haben
				if (isTechcenter && TechManager2.Instance.isResearching)
				{
					buildingHUD.SetHUD(false, false, false, false);
                    UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.noCrewResearch, TechManager2.Instance.researchTime);
				}
                else
                {
					buildingHUD.SetHUD(false, false, false, false);
					UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.noCrew, 0);
				}
			}
		}
	}

	/// <summary>
	/// Re-checks crew and power when an enable event for this ID arrives; events during an upgrade
	/// or repair are ignored because those flows raise their own enable event afterwards.
	/// </summary>
	private void EnableBuilding(EnableBuildingEvent _event){
		if (_event.id == instanceIDINT && isUpgrading == false && isRepairing == false){

			// Re-read because an upgrade replaces the model that carries BuildingHit.
			buildingHit = levels[currentLevel].go[0].GetComponent<BuildingHit>();

			// crew & health-setup
			if (currentCrewCount != GetFloat("_CrewRequired") && isHub == false && isLander == false){
				if (!crewIncoming){
					UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.noCrew, 0);
				}else{
					UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.none, 0);
				}
			}else if (isHub == false && isLander == false && isWall == false){
				if (connectedHub){
					isEnabled = true;
					
					// Überspringt den Chip-Block, falls der Techcenter aktiv ist
					if (isTechcenter && TechManager2.Instance.isResearching){

					}else{
						UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.none, 0);
					}
				}else{
					isEnabled = false;

					UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.noEnergy, 0);
				}
			}
		}


	}

	/// <summary>
	/// Rebuilds the cable for a connected building that has none marked, destroying any leftover
	/// cable object first.
	/// </summary>
	public void BuildCable(){
		if (connectedHub != null && cableAvailable == false){
			if (cableGeneratorInstance != null){
				Destroy(cableGeneratorInstance);
			}

			cableGeneratorInstance = (GameObject)Instantiate(cableGenerator, transform.position, Quaternion.identity);
			SplineCableGenerator _cableGenerator = cableGeneratorInstance.gameObject.GetComponent<SplineCableGenerator>();
			_cableGenerator.GenerateCable(this);
			cableAvailable = true;
		}
	}

	/// <summary>
	/// Only extractors react: when the BARRIER perk has a value above -1 they move to
	/// "BuildingsInvisible". Without the perk they go back to "Buildings" only while enabled; a
	/// disabled extractor keeps whatever layer it had.
	/// </summary>
	private void CheckBarrierPerk(OnPerkUpdate _event){
		if (isExtractor){
			float _layeringSize = PerksManager.Instance.GetValue("BARRIER", string.Empty);
			if (_layeringSize > -1){
				gameObject.layer = LayerMask.NameToLayer("BuildingsInvisible");
				levels[currentLevel].go[0].layer = LayerMask.NameToLayer("BuildingsInvisible");
			}else if (isEnabled){
				gameObject.layer = LayerMask.NameToLayer("Buildings");
				levels[currentLevel].go[0].layer = LayerMask.NameToLayer("Buildings");
			}
		}
	}

	/// <summary>
	/// Swaps models to _newLevel without a build timer; used for hubs placed above level 0.
	/// </summary>
	public void InstantUpgrade(int _oldLevel, int _newLevel){	
		StartCoroutine(InstantUpgradeIE(_oldLevel, _newLevel));
	}

	private IEnumerator InstantUpgradeIE(int _oldLevel, int _newLevel){
		// load new model
		GameObject _inst = Instantiate(levels[_newLevel].go[0]) as GameObject;
		Collider _newCollider = _inst.GetComponent<Collider>();
		_newCollider.enabled = true;
		_inst.transform.parent = transform;
		_inst.transform.localPosition = new Vector3(0, 0, 0);

		string _buildingLayerName = "Buildings";
		if (isHub){
			_buildingLayerName = "Hub";
		}

		levels[_newLevel].go[0] = _inst;
		levels[_newLevel].go[0].layer = LayerMask.NameToLayer(_buildingLayerName);
		gameObject.layer = LayerMask.NameToLayer(_buildingLayerName);
		currentLevel = _newLevel;

		MeshRenderer m = _inst.GetComponent<MeshRenderer>();
		if (m != null){
			levels[currentLevel].meshRenderer = m;
		}

		buildingHit = _inst.GetComponent<BuildingHit>();
		buildingHit.building = this;

		// Waits briefly before the hub-only cleanup below, so the new model is in place before the
		// old one is destroyed.
		yield return new WaitForSeconds(0.1f);

		if (isHub){
			// alte Level müssen gelöscht werden, sonst ist das neue Level falsch konfiguriert
			DestroyImmediate(levels[0].go[0]);
			// The temp DB entry keeps the same key but is registered again against the new level's
			// record and model.
			DBSystemManager.Instance.RemoveFromDBSystem(dbTempSystemID, instanceIDSTRING);

			// auch die DB neu registrieren
			DBSystemManager.Instance.RegisterToTempSystem(dbSystemID, dbTempSystemID, dataID[currentLevel], instanceIDSTRING, levels[currentLevel].go[0]);

			// connectedHub aus dem Hub entnehmen
			connectedHub = GetComponent<Hub>();
			BuildManager.Instance.buildedBuildings.Add(new BuildManager.BuildedBuildingsInfo(this, connectedHub, _inst, dataID[0], true));
			BuildManager.Instance.RefreshBuildedBuildingsList();

			EventManager.instance.Raise(new EnableBuildingEvent(instanceIDINT, dataID[currentLevel]));

			// Neue Verbindungen Rendern
			connectedHub.CheckNewConnectors(new UpgradeBuildingDoneEvent(levels[_newLevel].go[0].transform, null, instanceIDINT, dataID[currentLevel], currentLevel));
		}
	}
	
	/// <summary>
	/// Starts a timed upgrade to the next level. isUpgrading makes Setup and EnableBuilding skip
	/// their work until UpgradeDone clears it. The current model sinks by its own height over one
	/// second while DoUpgrade raises the new one.
	/// </summary>
	public void UpgradeBuilding(){	
		// setup & set collider to deactive
		isUpgrading = true;
		buildingHit.ResetDamage(currentLevel);

		if (currentLevel + 1 < levels.Count){
			StartCoroutine(DoUpgrade(transform.position));
		}

		// spawn constructionsite
		Bounds _b = bldCollider.bounds;

		BuildManager.Instance.CreateConstructionSite(instanceIDINT, dataID[currentLevel + 1], transform, _b, this);

		// change upgradingAnimation
		levels[currentLevel].go[0].transform.DOMoveY(levels[currentLevel].go[0].transform.position.y - _b.size.y, 1f);

		AudioManager.Instance.PlaySystemVoice("upgrading");
	}

	/// <summary>
	/// Disables the building, charges the next level's _UpgradeCosts plus any repair cost, raises
	/// the new model from below ground over the next level's _BuildTime and then calls UpgradeDone.
	/// For example, upgrade cost 200 on a damaged building with repair cost 30 charges 230.
	/// </summary>
	private IEnumerator DoUpgrade(Vector3 _buildingPosition){
		EventManager.instance.Raise(new DisableBuildingEvent(instanceIDINT, false));

		// get repair costs
		int _repairCosts = 0;
		if (isLander == false && GetFloat("_Health") < GetOriginalFloat("_Health")){
			_repairCosts = GetRepairCosts();
		}

		// get values
		int _upgradeCosts = (int)DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID[currentLevel + 1], "_UpgradeCosts") + _repairCosts;
		ResourcesManager.Instance.BuyBuilding(_upgradeCosts);

		// The cast to int truncates, so a _BuildTime of 12.7 gives a 12-second upgrade.
		int _buildTime = (int)DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID[currentLevel + 1], "_BuildTime");

		// particle setup
		if (prop.buildParticles != null){
			Vector3 _particlePosition = bldCollider.bounds.center;
			bldParticles = (GameObject)Instantiate(prop.buildParticles, _particlePosition, prop.buildParticles.transform.rotation);
		}

		// setup new model
		GameObject _inst = Instantiate(levels[currentLevel + 1].go[0]) as GameObject;
		bldCollider = _inst.GetComponent<Collider>();
		Bounds _bounds = bldCollider.bounds;

		// setup position
		_inst.transform.parent = transform;
		// The new model starts one bounds height below the pivot and is tweened up later.
		_inst.transform.localPosition = new Vector3(0, -_bounds.size.y, 0);

		levels[currentLevel + 1].go[0] = _inst;

		// meshrenderer activate
		MeshRenderer m = _inst.GetComponent<MeshRenderer>();
		string _oldMeshRenderName = levels[currentLevel].meshRenderer.name;

		if (m != null){
			levels[currentLevel + 1].meshRenderer = m;
		}else{
			// When the new model's root has no renderer, the child renderer with the same name as
			// the old level's renderer is used.
			MeshRenderer[] _mr = levels[currentLevel + 1].go[0].GetComponentsInChildren<MeshRenderer>();
			for (int i = 0; i < _mr.Length; i++){
				if (_mr[i].name == _oldMeshRenderName){
					levels[currentLevel + 1].meshRenderer = _mr[i];
				}
			}
		}

		// animate & wait
		Vector3 _raycastPos = new Vector3(_buildingPosition.x, _buildingPosition.y + 10, _buildingPosition.z);

		RaycastHit _hit;

		if (Physics.Raycast(_buildingPosition, Vector3.down, out _hit, 20f, layerMask)){
			_inst.transform.DOMoveY(_hit.point.y, _buildTime);
		}else{
			_inst.transform.DOMoveY(_buildingPosition.y, _buildTime);
		}

		// Bauanimation-HUD-Element
		UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.upgrade, _buildTime);

		if (crewIncoming == false){
			buildingHUD.SetHUD(false, false, false, false);
		}

		// Waits on game time frame by frame, so the wait matches the tween length.
		float _startTime = Time.time;	
		while (Time.time < _startTime + _buildTime){
			yield return null;
		 }

		UpgradeDone(_inst);
		
		// Checked after UpgradeDone has incremented currentLevel, so this fires when a defence
		// building reaches index 2.
		if (currentLevel == 2 && isDefence){
			EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTFULLUPGRADE"));
		}
	}

	/// <summary>
	/// Commits the upgrade: the old model and temp DB entry are removed, currentLevel is
	/// incremented, and the new model's instance ID becomes the new DB key. The new entry is
	/// registered before any GetFloat call below, which is why the order matters here.
	/// </summary>
	private void UpgradeDone(GameObject _inst){
		isUpgrading = false;

		// Hide construction site
		Bounds _b = bldCollider.bounds;
		BuildManager.Instance.HideConstructionSite(instanceIDINT, transform, _b, this); 


		// delete old model
		Destroy(levels[currentLevel].go[0]);

		// setup db & raise upgrade event
		DBSystemManager.Instance.RemoveFromDBSystem(dbTempSystemID, instanceIDSTRING);

		if (bldParticles != null){
			bldParticles.GetComponent<ParticleSystem>().Stop();
		}

		currentLevel++;

		instanceIDINT = levels[currentLevel].go[0].GetInstanceID();
		instanceIDSTRING = instanceIDINT.ToString();

		DBSystemManager.Instance.RegisterToTempSystem(dbSystemID, dbTempSystemID, dataID[currentLevel], instanceIDSTRING, levels[currentLevel].go[0]);

		string _buildingLayerName = "Buildings";
		if (isHub){
			_buildingLayerName = "Hub";
		}

		levels[currentLevel].go[0].layer = LayerMask.NameToLayer(_buildingLayerName);

		CheckBarrierPerk(new OnPerkUpdate());

		// Carries both the new and the previous model transforms plus the new level, so listeners
		// can move references across.
		EventManager.instance.Raise(new UpgradeBuildingDoneEvent(_inst.transform, levels[currentLevel-1].go[0].transform, instanceIDINT, dataID[0], currentLevel));

		buildingHit = _inst.GetComponent<BuildingHit>();
		buildingHit.AssignMaterialInstance(currentLevel);
		buildingHit.building = this;

		if (isLander != true){
			if (isHub != true){
				BuildManager.Instance.buildedBuildings.Add(new BuildManager.BuildedBuildingsInfo(this, null, _inst, dataID[0], false));
			}else{
				Hub _connectingHub = GetComponent<Hub>();
				BuildManager.Instance.buildedBuildings.Add(new BuildManager.BuildedBuildingsInfo(this, _connectingHub, _inst, dataID[0], true));
			}
		}else{
			// The lander is also stored in landerBuildingInfo, which ReleaseCrewMembers uses as
			// the destination for crews sent home.
			BuildManager.Instance.buildedBuildings.Add(new BuildManager.BuildedBuildingsInfo(this, null, _inst, dataID[0], false));
			BuildManager.Instance.landerBuildingInfo = new BuildManager.BuildedBuildingsInfo(this, null, _inst, dataID[0], false);
		}
			
		BuildManager.Instance.RefreshBuildedBuildingsList();

		// reset the building
		if ((currentCrewCount == (int)GetFloat("_CrewRequired")) && (isHub != true) && (isLander != true)){	
			EventManager.instance.Raise(new EnableBuildingEvent(instanceIDINT, dataID[currentLevel]));
		}
		else if (isHub || isLander){
			EventManager.instance.Raise(new EnableBuildingEvent(instanceIDINT, dataID[currentLevel]));
		}

		// Licht aktivieren
        if (LevelManager.Instance.levelProperties.enableLights)
		{
			EventManager.instance.Raise(new EnableLightsEvent(instanceIDINT));
		}

		if (currentCrewCount != (int)GetFloat("_CrewRequired"))
        {
			UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.noCrew, 0f);
		}

		// ggf. den Build-Mode anpassen
		if (BuildManager.Instance.buildMode && (BuildManager.Instance.currentLinkID.Contains("HUB") == false)){
			EventManager.instance.Raise(new BuildModeActiveEvent(-1));
		}
	}

	/// <summary>
	/// Refunds the sell price, broadcasts the sale and disable events, sends the crew back to the
	/// lander and sinks the building before SellDone destroys it. isSelling stops a second sale
	/// until then.
	/// </summary>
	public void SellBuilding(){
		if (isHub == false){
			AudioManager.Instance.PlaySystemVoice("dismantled");
		}
		
		// mehrfaches ausführen vermeiden
		if (isSelling){
			return;
		}

		isSelling = true;
		Destroy(uiInfoIcons);

		if (buildingHUD != null){
			buildingHUD.SetHUD(false, false, false, false);
		}

		if (warningIndicator != null){
			warningIndicator.Despawn();
		}
		
		if (isHub == false){
			float _buildingCosts = GetFloat("_BuildCosts");
			if (currentLevel > 0){
				for (int i = 1; i < currentLevel+1; i++){
					_buildingCosts += GetFloat("_UpgradeCosts");
				}
			}

			// Health-Boni einfügen
			float _originalHealth = GetOriginalFloat("_Health");
			float _sellHealth = GetFloat("_Health");

			// The refund comes only from GetSellPrice; hubs are sold without a refund.
			int _sellPrice = GetSellPrice(buildingHit);
		
			ResourcesManager.Instance.SellBuilding(_sellPrice);
		}


		// Disable the building & abort actions
		EventManager.instance.Raise(new SellBuildingEvent(instanceIDINT, dataID[currentLevel], connectedHub));
		EventManager.instance.Raise(new DisableBuildingEvent(instanceIDINT, false));

		if (isArmory){
			EventManager.instance.Raise(new LockSpecialWeaponsEvent(string.Empty));
		}

		isEnabled = false;

		// The crew is released before the sale animation so they spawn around the building's
		// current position.
		ReleaseCrewMembers(true, Vector3.zero);
		StartSellAnimation();
		

		if (connectedHub != null){
			// Returns the energy this building took from its hub when it connected in Setup.
			connectedHub.localEnergy += (int)GetFloat("_EnergyConsumption"); 
		}

		if (isHub){
			BuildManager.Instance.buildedHubCount --;
		}

		// HUD entfernen (eigentlich egal, weil disableBuildEvent eh schon das verhindert)
		if (buildingHUD != null){
			PoolManager.Pools["UI"].Despawn(buildingHUD.transform);
		}
	}

	/// <summary>
	/// Same sale sequence as SellBuilding, but without the voice line and without releasing the
	/// crew.
	/// </summary>
	public void SellBuildingCatapultPerk(){
		// mehrfaches ausführen vermeiden
		if (isSelling){
			return;
		}
	
		isSelling = true;
		Destroy(uiInfoIcons);

		if (buildingHUD != null){
			buildingHUD.SetHUD(false, false, false, false);
		}

		if (warningIndicator != null){
			warningIndicator.Despawn();
		}
		
		if (isHub == false){
			float _buildingCosts = GetFloat("_BuildCosts");
			if (currentLevel > 0){
				for (int i = 1; i < currentLevel+1; i++){
					_buildingCosts += GetFloat("_UpgradeCosts");
				}
			}

			// Health-Boni einfügen
			float _originalHealth = GetOriginalFloat("_Health");
			float _sellHealth = GetFloat("_Health");

			int _sellPrice = GetSellPrice(buildingHit);
		
			ResourcesManager.Instance.SellBuilding(_sellPrice);
		}


		// Disable the building & abort actions
		EventManager.instance.Raise(new SellBuildingEvent(instanceIDINT, dataID[currentLevel], connectedHub));
		EventManager.instance.Raise(new DisableBuildingEvent(instanceIDINT, false));

		if (isArmory){
			EventManager.instance.Raise(new LockSpecialWeaponsEvent(string.Empty));
		}

		isEnabled = false;
		StartSellAnimation();
		

		if (connectedHub != null){
			connectedHub.localEnergy += (int)GetFloat("_EnergyConsumption"); 
		}

		if (isHub){
			BuildManager.Instance.buildedHubCount --;
		}

		// HUD entfernen (eigentlich egal, weil disableBuildEvent eh schon das verhindert)
		if (buildingHUD != null){
			PoolManager.Pools["UI"].Despawn(buildingHUD.transform);
		}
	}

	/// <summary>
	/// Moves the whole building to world y = -height over one second, then SellDone removes it.
	/// </summary>
	public void StartSellAnimation(){
		Vector3 _bldSize = bldCollider.bounds.size;

		transform.DOMoveY(-_bldSize.y, 1f).OnComplete(() =>
        {
			SellDone();
        });
	}

	/// <summary>
	/// Spawns one crew member per currentCrewCount and sends each one either to the lander's center
	/// (_sendToLander) or to _sendPosition, then sets the crew count to zero. Returns the last
	/// spawned member, or null when there was no crew.
	/// </summary>
	public Transform ReleaseCrewMembers(bool _sendToLander, Vector3 _sendPosition){
		Transform _returnTransform = null;

		RankingData _rankingData = null;
		if (rankingSystem != null){
			// Ranking data is popped once and the same object is handed to every released member.
			_rankingData = rankingSystem.PopRankingData();
		}

		// Ziel den Besatzungsmitgliedern mitteilen
		GameObject _target = null;
		Vector3 _seekPosition = Vector3.zero;

		Building _building = null;

		if (_sendToLander){
			_target = BuildManager.Instance.landerBuildingInfo.go;
			_building = _target.transform.parent.GetComponent<Building>();
			_seekPosition = _building.prop.centerObject.transform.position;
		}else{
			_target = null;
			_building = null;
			_seekPosition = _sendPosition;
		}

		for (int i = 0; i < currentCrewCount; i++){
			Transform _crewMemberImported = PoolManager.Pools["CrewMembers"].prefabs["crewMember"];
			Transform _crewMember = PoolManager.Pools["CrewMembers"].Spawn(_crewMemberImported);
			_returnTransform = _crewMember;

			// onUnitSphere has x and z of at most 1, so spawn points stay within half of _Size
			// from the pivot; y is then flattened to the building's height.
			Vector3 _spawnPosition = transform.position + Random.onUnitSphere * (GetFloat("_Size") * 0.5f);
			_crewMember.position = new Vector3(_spawnPosition.x, transform.position.y, _spawnPosition.z);

			RankingSystem _rankingSystem = _crewMember.GetComponent<RankingSystem>();
			if (_rankingSystem != null){
				_rankingSystem.AddRankingDataToCrew(_rankingData);
			}

			// FSM-Bau/Ziel senden
			CrewDistributionSystem.Selection _selection = new CrewDistributionSystem.Selection(_crewMember, true, false, false, false, this);
			CrewDistributionSystem.Target _target2 = new CrewDistributionSystem.Target(false, false, true, false, false, _building, _seekPosition, _target);
			CrewDistributionSystem.Instance.SendCrewAutomatic(_selection, _target2);

			// CrewAvailableEvent is skipped only when this is a hub and the member's start
			// building is the lander.
			if (!isHub || !_crewMember.GetComponent<CrewMemberFSM>().startBuilding.isLander){
				EventManager.instance.Raise(new CrewAvailableEvent(1));
			}
		}

		currentCrewCount = 0;

		if (currentCrewCount < (int)GetFloat("_CrewRequired") && isHub == false && isWall == false){
			UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.noCrew, 0);
		}

		return _returnTransform;
	}

    /// <summary>
    /// Final removal after the sale animation: a tech center aborts research, and the building
    /// leaves BuildManager's list and the temp DB before its GameObject is destroyed.
    /// </summary>
    public void SellDone(){	
		if (isTechcenter){
			TechManager2.Instance.AbortResearch();
		}

		// Lösche das Gebäude, den DB-Eintrag usw.
		BuildManager.Instance.RemoveFromBuildedBuildingList(dataID[0]);

		isSelling = false;
		DBSystemManager.Instance.RemoveFromDBSystem(dbTempSystemID, instanceIDSTRING);
		Destroy(gameObject);
	}

	public void Repair(){
		AudioManager.Instance.PlaySystemVoice("repairing");
		StartCoroutine(RepairIE());
	}

	/// <summary>
	/// Takes the building out of service, charges a cost proportional to lost health, waits a
	/// proportional time, restores full health and puts the tag, layer and enable state back.
	/// </summary>
	private IEnumerator RepairIE(){
		// Tag ändern, damit der Build Controller dieses Gebäude nicht wählen kann
		isRepairing = true;
		// The "deactive" tag and the disable event keep the building from being chosen or used
		// while the repair runs.
		levels[currentLevel].go[0].transform.tag = "deactive";

		// deaktiviere Funktion
		EventManager.instance.Raise(new DisableBuildingEvent(instanceIDINT, false));

		// Construction Area erstellen

		Collider _collider = bldCollider;
		BuildManager.Instance.CreateConstructionSite(instanceIDINT, dataID[currentLevel], transform, _collider.bounds, this);

		// HUD ausblenden
		buildingHUD.SetHUD(false, false, false, false);
		if (buildingHit.damagedParticles != null){
			var emission = buildingHit.damagedParticles.emission;
			emission.enabled = false;
		}

		if (buildingHit != null){
			float _maxHealth = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID[currentLevel], "_Health");
			float _currentHealth = GetFloat("_Health");

			// The model moves to "BuildingsDeactive" for the duration; afterwards its layer is
			// restored according to building type.
			levels[currentLevel].go[0].layer = LayerMask.NameToLayer("BuildingsDeactive");

			// Costs
			int _repairTime = GetRepairTime(_currentHealth);
			int _repairCosts = GetRepairCosts();

			ResourcesManager.Instance.RemoveCredits(_repairCosts);

			// Building Progress anzeigen
			UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.repair, _repairTime);

			// warten bis repariert wurde
			float _startTime = Time.time;
			while (Time.time < _startTime + _repairTime){
				yield return null;
			}

			// Health goes back to the current level's base value from the global DB.
			SetFloat("_Health", GetOriginalFloat("_Health"));

			// allow other actions
			isRepairing = false;

			// remove construction site
			BuildManager.Instance.HideConstructionSite(instanceIDINT, transform, _collider.bounds, this); 

			// Tag wieder zurücksetzen
			levels[currentLevel].go[0].transform.tag = "building";


			// reset layer
			levels[currentLevel].go[0].layer = LayerMask.NameToLayer(isHub ? "Hub" : isLander ? "Lander" : "Buildings");
			
			CheckBarrierPerk(new OnPerkUpdate());

			// crewid, health setup & unit ready
			if (connectedHub != null){
				// Power is required to re-enable; a connected building then needs an exact crew
				// match, while an unpowered non-wall shows noEnergy.
				if (currentCrewCount != GetFloat("_CrewRequired") && isHub == false && isLander == false){
					if (!crewIncoming){
						UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.noCrew, 0);
					}
				}else if (currentCrewCount == GetFloat("_CrewRequired") && isHub == false && isLander == false){
					EventManager.instance.Raise(new EnableBuildingEvent(instanceIDINT, dataID[currentLevel]));
				}
			}else if (isWall == false){
				UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.noEnergy, 0);
			}

			buildingHit.ResetDamage(currentLevel);
		}
	}

	/// <summary>
	/// Charges _ShieldCosts in proportion to missing shield; for example max 100, current 40 and
	/// cost 50 give (60 × 50) / 100 = 30.
	/// </summary>
	public int GetShieldRepairCosts(){
		// get shield-repair costs
		float _shieldRepairCosts = GetFloat("_ShieldCosts");
		float _originalShieldHealth = GetOriginalFloat("_ShieldHealth");
		float _currentShieldHealth = GetFloat("_ShieldHealth");
		
		int _repairCosts = (int)(((_originalShieldHealth - _currentShieldHealth) * _shieldRepairCosts) / _originalShieldHealth);     
		return _repairCosts;
	}

	/// <summary>
	/// Repair cost is the building's total investment scaled by the fraction of health lost, with
	/// an optional ICANFIXTHAT percentage discount. For example, costs 150 and health 150/200 give
	/// (50 × 150) / 200 = 37.5, truncated to 37; a 20% perk gives 37 − 7 = 30. Hubs repair for
	/// free.
	/// </summary>
	public int GetRepairCosts(){

		if (isHub){
			return 0;
		}

		// get repair costs
		float _buildingCosts = GetFloat("_BuildCosts");
		float _currentHealth = GetFloat("_Health");

		// upgrade-Kosten abhängig vom Level hinzufügen
		if (currentLevel > 0){
			// Adds the _UpgradeCosts of every level from 1 up to and including currentLevel.
			for (int i = 1; i < currentLevel+1; i++){
				_buildingCosts += DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID[i], "_UpgradeCosts");
			}
		}

		// installierte Waffen auf dem Gebäude
		if (isMinigunInstalled){
			_buildingCosts += DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "MINIGUN", "_BuildCosts");
		}else if (isMortarInstalled){
			_buildingCosts += DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "MORTAR", "_BuildCosts");               
		}else if (isPrismaInstalled){
			_buildingCosts += DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "PRISMA", "_BuildCosts");               
		}else if (isTeleportInstalled){
			_buildingCosts += DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "TELEPORT", "_BuildCosts");               
		}else if (isMinesInstalled){
			_buildingCosts += DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "MINES", "_BuildCosts");               
		}

		float _originalHealth = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID[currentLevel], "_Health");
		int _repairCosts = (int)(((_originalHealth - _currentHealth) * _buildingCosts) / _originalHealth);

		// Perk-Rabatt?
		float _value = PerksManager.Instance.GetValue("ICANFIXTHAT", "_RepairCosts");
		if (_value > -1){
			// The perk value is cast to int before the percentage is applied, so 20.9 acts as 20.
			_repairCosts -= (_repairCosts * (int)_value) / 100;
		}

		return _repairCosts;
	}

	/// <summary>
	/// Repair time scales the level's _BuildTime by the fraction of health lost and is rounded up,
	/// with a minimum of one second. For example, health 150/200 and build time 30 give ceil(7.5) =
	/// 8; a building at full health still takes 1.
	/// </summary>
	public int GetRepairTime(float _currentHealth){

		float _originalHealth = GetOriginalFloat("_Health");
		float _originalBuildTime = GetOriginalFloat("_BuildTime");

		int _repairTime = Mathf.CeilToInt(((_originalHealth - _currentHealth) * _originalBuildTime) / _originalHealth);
		if (_repairTime < 1){
			_repairTime = 1;
		}

		return _repairTime;
	}

	/// <summary>
	/// Sell price is the current health fraction times the total spent on base, upgrades and one
	/// add-on. For example, health 150/200 and costs 150 give 112.5; when GetValue for REFUND
	/// returns -1 this is multiplied by 0.8 to give 90. The result is truncated to int.
	/// </summary>
	public int GetSellPrice(BuildingHit _bldHit){
		float _originalHealth = GetOriginalFloat("_Health");
		float _sellHealth = GetFloat("_Health");

		float _buildingCosts = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID[0], "_BuildCosts");

		if (currentLevel > 0){
			for (int i = 1; i < currentLevel+1; i++){
				var _upgradeCosts = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID[i], "_UpgradeCosts");
				_buildingCosts += _upgradeCosts;
			}
		}

		// installierte Waffen auf dem Gebäude
		if (isMinigunInstalled){
			_buildingCosts += DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "MINIGUN", "_BuildCosts");
		}else if (isMortarInstalled){
			_buildingCosts += DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "MORTAR", "_BuildCosts");               
		}else if (isPrismaInstalled){
			_buildingCosts += DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "PRISMA", "_BuildCosts");               
		}else if (isTeleportInstalled){
			_buildingCosts += DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "TELEPORT", "_BuildCosts");               
		}else if (isMinesInstalled){
			_buildingCosts += DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "MINES", "_BuildCosts");               
		}

		float _sellPrice = _sellHealth * _buildingCosts / _originalHealth;
		
		// perk "Perfect Dismantle"
		if (PerksManager.Instance.GetValue("REFUND", string.Empty) == -1){
			_sellPrice *= 0.8f;
		}
		return (int)_sellPrice;
	}

	public void ActivateInfirmary(){
		StartCoroutine(BuildInfirmaryIE());
	}

	/// <summary>
	/// Charges the infirmary's _BuildCosts up front, closes the ring menu, waits _BuildTime seconds
	/// and then switches the infirmary object on.
	/// </summary>
	private IEnumerator BuildInfirmaryIE(){
		// marker
		infirmaryBuilding = true;

		// time costs
		float _buildTime = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "INFIRMARY", "_BuildTime");
        float _constructionCosts = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, "INFIRMARY", "_BuildCosts");

		// start building animation
		AudioManager.Instance.PlaySystemVoice("building");
                
		UIManager.Instance.SetInfoIcon(this, UIBuildingInfoIcons.CurrentStatus.build, _buildTime);

		UIManager.Instance.CloseRingMenu();

		ResourcesManager.Instance.RemoveCredits((int)_constructionCosts);

		float _startTime = Time.time;
		while (Time.time < _startTime + _buildTime){
			yield return null;
		}

		// build
		ActivatingInfirmaryDone();  
		
	}

	private void ActivatingInfirmaryDone(){
		infirmaryBuilding = false;

        AudioManager.Instance.PlaySystemVoice("constructionComplete");

        infirmary.SetActive(true);
        isInfirmary = true;
	}

	/// <summary>
	/// Live value from this instance's temp DB entry; valid only after the entry has been
	/// registered under the current instanceIDSTRING.
	/// </summary>
	public float GetFloat(string _key){
		return DBSystemManager.Instance.ReturnFloatValue(dbTempSystemID, instanceIDSTRING, _key);
	}

	/// <summary>
	/// Base value for the current level from the global DB, used as the maximum or reference in the
	/// cost and time formulas.
	/// </summary>
	public float GetOriginalFloat(string _key){
		return DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID[currentLevel], _key);
	}

	public float GetFloat(Enums.BasicStat _stat){
		return GetFloat(Enums.Key(_stat));
	}

	public float GetOriginalFloat(Enums.BasicStat _stat){
		return GetOriginalFloat(Enums.Key(_stat));
	}

	/// <summary>
	/// Writes to this instance's temp entry only; the global base values stay unchanged.
	/// </summary>
	public void SetFloat(string _key, float _float){
		DBSystemManager.Instance.SetFloatValue(dbTempSystemID, instanceIDSTRING, _key, _float);
	}
}
