/*
 * Switches a list of canvases in response to global events. A DisableUIEvent sets every canvas's
 * enabled flag to the inverse of its disabled value, and OnGameIsReady turns them all back on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the canvas that need to be enabled or disabled
/// </summary>
public class UIDisabler : MonoBehaviour
{
    public List<Canvas> canvases = new List<Canvas>();
    /// <summary>
    /// Listeners are registered here and removed in OnDisable, so handlers live only while the
    /// component is enabled.
    /// </summary>
    void OnEnable()
    {
        EventManager.instance.AddListener<DisableUIEvent>(DisableCanvas);
        EventManager.instance.AddListener<OnGameIsReady>(EnableCanvas);
        
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<DisableUIEvent>(DisableCanvas);
        EventManager.instance.RemoveListener<OnGameIsReady>(EnableCanvas);
    }

    void DisableCanvas(DisableUIEvent _event)
    {
        for (int i = 0; i < canvases.Count; i++)
        {
            canvases[i].enabled =!_event.disabled;
        }
    }

    void EnableCanvas(OnGameIsReady _event)
    {
        for (int i = 0; i < canvases.Count; i++)
        {
            canvases[i].enabled = true;
        }
    }
}
