using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

// The level's lights: kept at their full intensity, dimmed over a few seconds for a cinematic (CameraDirector)
// and brought back by CreateLights (the mission-20 debug restart).
public class LightManager : MonoBehaviour
{
	public List<Light> lights = new List<Light>();
	public float dimIntensity = 0f;

	private List<float> intensities = new List<float>();

	void Awake()
	{
		for (int i = 0; i < this.lights.Count; i++)
		{
			this.intensities.Add(this.lights[i].intensity);
		}
	}

	public void CreateLights()
	{
		for (int i = 0; i < this.lights.Count; i++)
		{
			DOTween.Kill(this.lights[i], false);
			this.lights[i].intensity = this.intensities[i];
			this.lights[i].gameObject.SetActive(true);
		}
	}

	public void DimLights(float _duration)
	{
		for (int i = 0; i < this.lights.Count; i++)
		{
			DOTween.Kill(this.lights[i], false);
			this.lights[i].DOIntensity(this.dimIntensity, _duration);
		}
	}
}
