/*
 * Debug overlay for Mission20Debug. Start disables it unless CommandLineReader.DevMode is set, and
 * OnGUI draws only after a DebugModeEvent turns isEnabled on. The overlay offers an x toggle that
 * hides the rest, and buttons that set collectedMonoliths to 19 or lower it, each mirrored into
 * monolithLeft. A Level0 button resets lights, fog, reverb, tech availability and the reactor
 * before loading, and text fields edit each level's resource setting next to that level's load
 * button. Save persists the settings.
 */
using UnityEngine;

public class Mission20DebugEditor : MonoBehaviour {

	public Mission20Debug manager;

	/// <summary>
	/// Set only by DebugModeEvent; while false, OnGUI returns before drawing anything.
	/// </summary>
	private bool isEnabled;

	private bool menuHidden;

	/// <summary>
	/// Hold the text shown in each resource field this frame; each is parsed back into its settings
	/// field at once.
	/// </summary>
	private string tmpRS1;
	private string tmpRS2;
	private string tmpRS3;
	private string tmpRS4;

	private void OnEnable()
	{
		EventManager.instance.AddListener<DebugModeEvent>( EnableEditor );
	}
	
	private void OnDisable()
	{
		EventManager.instance.RemoveListener<DebugModeEvent>( EnableEditor );
	}
	
	// Use this for initialization
	private void Start () {
		if( !CommandLineReader.DevMode )
		{
			// Disabling the component also runs OnDisable, which removes the DebugModeEvent
			// listener, so the overlay stays off outside dev mode.
			enabled = false;
		}	
	}

	private void EnableEditor( DebugModeEvent _event )
	{
		isEnabled = _event.enabled;
	}
	

	private void OnGUI()
	{
		if( !isEnabled )
		{
			return;
		}

		GUILayout.Space(100);
		GUILayout.BeginHorizontal();
		if( GUILayout.Button("x",GUILayout.Width(20)) )
		{
			menuHidden = !menuHidden;
		}
		
		// When hidden, only the x button is drawn.
		if( menuHidden )
		{
			return;
		}
		// Green marks Good Ending while collectedMonoliths is at least 19 and Bad Ending while it
		// is below 19.
		if( manager.collectedMonoliths >=19 )
		{
			GUI.color = Color.green;
		}
		else
		{
			GUI.color = Color.white;
		}
		if( GUILayout.Button("Good Ending") )
		{
			manager.collectedMonoliths = 19;
			manager.monolithLeft = manager.collectedMonoliths;
		}
		GUI.color = Color.white;

		if( manager.collectedMonoliths < 19 )
		{
			GUI.color = Color.green;
		}
		else
		{
			GUI.color = Color.white;
		}
		if( GUILayout.Button("Bad Ending") )
		{
			// Each press lowers the count by one, e.g. 19 to 18, and monolithLeft follows it.
			manager.collectedMonoliths --;
			manager.monolithLeft = manager.collectedMonoliths;
		}
		GUI.color = Color.white;

		GUILayout.EndHorizontal();


		if( GUILayout.Button("Level0") )
		{
			manager.pointCenterLight.intensity = 1.5f;
			var lights = FindObjectOfType<LightManager>();
			lights.CreateLights();
			RenderSettings.fog = false;
			manager.flowReactor.Reset( -924630 );
			AudioManager.Instance.SetReverb( false );
			DBSystemManager.Instance.SetFloatValue("DBTechAvailability", "REINFORCEMENT_1", "_TechAvailable", 1f);
			DBSystemManager.Instance.SetFloatValue("DBTechAvailability", "REINFORCEMENT_2", "_TechAvailable", 1f);
			DBSystemManager.Instance.SetFloatValue("DBTechAvailability", "REINFORCEMENT_3", "_TechAvailable", 1f);
			manager.Load( 0, true );
		}

		GUILayout.BeginVertical("Box");
		tmpRS1 = GUILayout.TextField(manager.settings.resourceLevel1.ToString());
		// TryParse writes straight into the settings field; text that does not parse, such as an
		// empty field, sets it to 0.
		float.TryParse(tmpRS1,out manager.settings.resourceLevel1);
		if( GUILayout.Button("Level1") )
		{
			// Each level button resets the flow reactor with its own fixed value before calling
			// Load.
			manager.flowReactor.Reset(-946096);
			manager.Load( 1, true );
		}
		GUILayout.EndVertical();

		
		GUILayout.BeginVertical("Box");
		tmpRS2 = GUILayout.TextField(manager.settings.resourceLevel2.ToString());
		float.TryParse(tmpRS2,out manager.settings.resourceLevel2);
		if( GUILayout.Button("Level2") )
		{
			manager.flowReactor.Reset(-1045384);
			manager.Load( 2, true );
		}
		GUILayout.EndVertical();
		
		
		GUILayout.BeginVertical("Box");
		tmpRS3 = GUILayout.TextField(manager.settings.resourceLevel3.ToString());
		float.TryParse(tmpRS3,out manager.settings.resourceLevel3);
		if( GUILayout.Button("Level3") )
		{
			manager.flowReactor.Reset(-1055752);
			manager.Load( 3, true );
		}
		GUILayout.EndVertical();
		
		GUILayout.BeginVertical("Box");
		tmpRS4 = GUILayout.TextField(manager.settings.resourceLevel4.ToString());
		float.TryParse(tmpRS4,out manager.settings.resourceLevel4);
		if( GUILayout.Button("Level4") )
		{
			manager.flowReactor.Reset(-1059482);
			manager.Load( 4, true );
		}
		GUILayout.EndVertical();
		
		if( GUILayout.Button("Save") )
		{
			manager.SaveSettings();
		}

	}
}
