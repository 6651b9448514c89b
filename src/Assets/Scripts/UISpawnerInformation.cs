/*
 * Holds data only: a spawner index, its indicator text rect and a screen position value.
 */
using UnityEngine;

public class UISpawnerInformation : MonoBehaviour
{
    public int spawnerIndex;
    public UISpawnIndicatorTextRect infoRect;
    public UISpawnIndicatorTextRect.screenPos screenPos;
}
