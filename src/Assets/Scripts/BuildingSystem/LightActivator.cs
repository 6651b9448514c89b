/*
 * Switches on a building's lights, tinted with the UI night light colour, by activating each
 * light's parent GameObject. Ordinary buildings react to an EnableLightsEvent carrying their own
 * id. Landers react to LanderLandedEvent instead, which has no id check here, so every lander with
 * this component responds to each landing.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;

public class LightActivator : MonoBehaviour
{
    public Building building;
    public List<Light> lights = new List<Light>();
    public bool isLander;

    private bool lightsActive = false;

    private void OnEnable()
    {
        EventManager.instance.AddListener<EnableLightsEvent>(new EventManager.EventDelegate<EnableLightsEvent>(EnableLights));
        EventManager.instance.AddListener<LanderLandedEvent>(new EventManager.EventDelegate<LanderLandedEvent>(Landerlanded));
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<EnableLightsEvent>(new EventManager.EventDelegate<EnableLightsEvent>(EnableLights));
        EventManager.instance.RemoveListener<LanderLandedEvent>(new EventManager.EventDelegate<LanderLandedEvent>(Landerlanded));
    }

    private void Start()
    {
        if (building == null)
        {
            // Falls back to the Building on the direct parent when none is assigned; EnableLights
            // reads building without a null check, so one of the two must supply it.
            building = transform.parent.GetComponent<Building>();
        }
    }

    private void EnableLights(EnableLightsEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            if (!isLander)
            {
                for (int i = 0; i < lights.Count; i++)
                {
                    lights[i].color = UIManager.Instance.nightLightColor;
                    lights[i].transform.parent.gameObject.SetActive(true);
                }
            }
        }
    }
    private void Landerlanded(LanderLandedEvent _event)
    {
        if (!isLander)
        {
            return;
        }
        // Outside skirmish the level properties decide whether lights come on; in skirmish the
        // user-made level's night flag decides.
        if (!LevelName.Instance.skirmishMode)
        {
            if (LevelManager.Instance.levelProperties.enableLights)
            {
                for (int i = 0; i < lights.Count; i++)
                {
                    lights[i].color = UIManager.Instance.nightLightColor;
                    lights[i].transform.parent.gameObject.SetActive(true);
                }
            }
        }
        else if (UGCManager.nightLevel)
        {
            for (int i = 0; i < lights.Count; i++)
            {
                lights[i].color = UIManager.Instance.nightLightColor;
                lights[i].transform.parent.gameObject.SetActive(true);
            }
        }
    }
}
