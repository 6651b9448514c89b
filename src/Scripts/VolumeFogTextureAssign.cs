using UnityEngine;
using VolumetricFogAndMist;

// Gives the fog on this camera (the turret's first-person camera) the level's fog of war: the mask, area and colour of the
// main camera's fog, when the game starts and when the first-person view opens.
public class VolumeFogTextureAssign : MonoBehaviour
{
	void OnEnable()
	{
		EventManager.instance.AddListener<OnStartGameEvent>(ApplyMask);
	}

	void OnDisable()
	{
		EventManager.instance.RemoveListener<OnStartGameEvent>(ApplyMask);
	}

	public void ApplyMask(OnStartGameEvent _event)
	{
		VolumetricFog fog = GetComponent<VolumetricFog>();
		VolumetricFog levelFog = Camera.main != null ? Camera.main.GetComponent<VolumetricFog>() : null;
		if (fog == null || levelFog == null || levelFog == fog)
		{
			return;
		}
		fog.fogOfWarEnabled = levelFog.fogOfWarEnabled;
		fog.fogOfWarTextureSize = levelFog.fogOfWarTextureSize;
		fog.fogOfWarCenter = levelFog.fogOfWarCenter;
		fog.fogOfWarSize = levelFog.fogOfWarSize;
		fog.fogOfWarTextureData = (Color32[])levelFog.fogOfWarTextureData.Clone();
		fog.color = levelFog.color;
	}
}
