using UnityEngine;

/// <summary>
/// Start and Update are empty, so this component does no work at runtime.
/// </summary>
public class DataMods : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
