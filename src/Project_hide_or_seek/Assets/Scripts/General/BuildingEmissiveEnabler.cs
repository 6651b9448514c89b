/*
 * Flashes a material's EmissiveStrength when a build-complete event arrives for the assigned
 * building, then leaves it at emissiveAmount; it listens only while enabled.
 */
using DG.Tweening;
using UnityEngine;

public class BuildingEmissiveEnabler : MonoBehaviour
{
	public Building building;

	public float emissiveAmount;

	public Material material;

	private void OnEnable()
	{
		EventManager.instance.AddListener<BuildBuildingCompleteEvent>(EnableEmissive);
	}

	private void OnDisable()
	{
		EventManager.instance.RemoveListener<BuildBuildingCompleteEvent>(EnableEmissive);
	}

	private void EnableEmissive(BuildBuildingCompleteEvent _event)
	{
		// Completion events for other buildings are ignored.
		if (_event.id == building.instanceIDINT)
		{
			// Five 0.2 s tweens run back to back, taking 1 s in total: up to 1, off, up to 2, off,
			// then to emissiveAmount.
			Sequence s = DOTween.Sequence();
			s.Append(material.DOFloat(1f, "EmissiveStrength", 0.2f));
			s.Append(material.DOFloat(0f, "EmissiveStrength", 0.2f));
			s.Append(material.DOFloat(2f, "EmissiveStrength", 0.2f));
			s.Append(material.DOFloat(0f, "EmissiveStrength", 0.2f));
			s.Append(material.DOFloat(emissiveAmount, "EmissiveStrength", 0.2f));
			s.Play();
		}
	}
}
