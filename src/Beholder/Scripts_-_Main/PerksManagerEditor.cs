/*
 * Holds a PerksManager reference and the state for a full-width on-screen window: scroll position,
 * a dropdown and its selection, enable flags and a difficulty choice; it defines no behaviour.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using PathologicalGames;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class PerksManagerEditor : MonoBehaviour
{
	public PerksManager manager;


	private Rect window = new Rect(0,50, Screen.width, Screen.height-100);
	private Vector2 scrollPos = Vector2.zero;


	private bool showDropdown = false;
	private int selectedDropdown = 0;
	public bool isEnabled = false;

	private bool isEditorEnabled = false;


	private int selectedDifficulty = 0;
	/// <summary>
	/// selectedDifficulty indexes this array, so its valid values are 0 to 2.
	/// </summary>
	private string[] difficulties = new string[]
	{"easy", "normal", "hard"};

}
