/*
 * Turns on one randomly chosen crystal variant, then sets the emissive strength of each child
 * named groundCracks and switches the light object to match the level's lighting. For dlcName
 * other than "User", lighting comes from enableLights in LevelManager's level properties. For
 * "User", it comes from the light preset of a UGCManager found in the scene, where preset 2 counts
 * as lit. In skirmish mode, a UGCManager material preset of 4 hides the ground object.
 */
using UnityEngine;

public class RndCrystals : MonoBehaviour
{
    public GameObject[] crystals;
    public GameObject light;
    public GameObject ground;

    void Start()
    {
        // The int overload of Random.Range excludes its upper bound, so the index always falls
        // inside the array, and the other variants keep their current active state.
        crystals[Random.Range(0, crystals.Length)].SetActive(true);
        Transform[] childs = GetComponentsInChildren<Transform>();
        for (int i = 0; i < childs.Length; i++)
        {
            if (childs[i].name == "groundCracks")
            {
                if (LevelName.Instance.dlcName != "User")
                {
                    // With no level properties loaded, the cracks get an emissive strength of 0
                    // and the light is turned off, the same as an unlit level.
                    if (LevelManager.Instance.levelProperties != null)
                    {
                        if (LevelManager.Instance.levelProperties.enableLights)
                        {
                            // sharedMaterial edits the material asset itself, so every renderer
                            // sharing that material shows the new emissive strength, not just this
                            // child.
                            childs[i].GetComponent<Renderer>().sharedMaterial.SetFloat("_EmissiveStrength", 1.5f);
                            light.SetActive(true);
                        }
                        else
                        {
                            childs[i].GetComponent<Renderer>().sharedMaterial.SetFloat("_EmissiveStrength", 0);
                            light.SetActive(false);
                        }
                    }
                    else
                    {
                        childs[i].GetComponent<Renderer>().sharedMaterial.SetFloat("_EmissiveStrength", 0);
                        light.SetActive(false);
                    }
                }
                else
                {
                    UGCManager ugcManager = FindObjectOfType<UGCManager>();
                    // The UGCManager is looked up again for each groundCracks child, and
                    // lightPreset 2 is the only value that turns emission and the light on.
                    if (ugcManager.data.materialLightData.lightPreset == 2)
                    {
                        childs[i].GetComponent<Renderer>().sharedMaterial.SetFloat("_EmissiveStrength", 1.5f);
                        light.SetActive(true);
                    }
                    else
                    {
                        childs[i].GetComponent<Renderer>().sharedMaterial.SetFloat("_EmissiveStrength", 0);
                        light.SetActive(false);
                    }
                }
            }
        }


        if (LevelName.Instance.skirmishMode)
        {
            UGCManager ugcManager = FindObjectOfType<UGCManager>();
            if (ugcManager != null)
            {
                if (ugcManager.data.materialLightData.materialPreset == 4)
                {
                    ground.SetActive(false);
                }
            }
        }

    }
}
