/*
 * Loads the scene at build index 2 as soon as this component starts, using the legacy
 * Application.LoadLevel call.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using PathologicalGames;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadMainScene : MonoBehaviour
{
	void Start ()
	{
		Application.LoadLevel(2);
	}
}
