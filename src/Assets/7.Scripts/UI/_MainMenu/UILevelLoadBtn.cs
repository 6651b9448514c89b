/*
 * Records the given string in LevelName.Instance.level; this method does not load a level itself.
 */
using UnityEngine;

public class UILevelLoadBtn : MonoBehaviour {
	public void LoadLevel( string _level ) {
		LevelName.Instance.level = _level;
	}
}
