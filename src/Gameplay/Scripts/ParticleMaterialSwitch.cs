/*
 * On Awake, gives the renderer nightMaterial when the level enables lights; otherwise the renderer
 * keeps its current material.
 */
using UnityEngine;

public class ParticleMaterialSwitch : MonoBehaviour
{
    public Renderer ps;
    public Material dayMaterial;
    public Material nightMaterial;

    void Awake()
    {
        if (LevelManager.Instance.levelProperties.enableLights)
        {
            ps.material = nightMaterial;
        }
    }
}
