/*
 * Sets the material's _Color once at start. When colorByLevels has entries, the colour comes from
 * it at LevelName's level index. Otherwise it is one of two fixed RGB tints (out of 255), chosen
 * by whether the level enables lights.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetMaterialColorByNightMode : MonoBehaviour
{
    public Material mat;
    public List<Color> colorByLevels;

    void Start()
    {
        // A non-empty list needs an entry at every level index this runs with.
        if (colorByLevels.Count > 0)
            mat.SetColor("_Color", colorByLevels[LevelName.Instance.levelIndex]);
        else if (LevelManager.Instance.levelProperties.enableLights)
            mat.SetColor("_Color", new Color(170f / 255, 175f / 255, 185f / 255));
        else
            mat.SetColor("_Color", new Color(255f / 255, 175f / 255, 145f / 255));
    }
}
