/*
 * Outside skirmish mode, tints the shared material with the colour at the current level index, so
 * every renderer using that material changes; colors needs an entry for each level index used.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetMaterialColorOnLevel : MonoBehaviour {

	public List<Color> colors;
	public MeshRenderer mesh;
	public string matColorProperty = "_MainColor";

    void Start()
    {
        if (LevelName.Instance.skirmishMode) {return;}
		mesh.sharedMaterial.SetColor(matColorProperty, colors[LevelName.Instance.levelIndex]);
    }
}
