/*
 * Slides this object's world height linearly to one below the given maximum over one second.
 */
using DG.Tweening;
using UnityEngine;

public class ConstructionSiteMachines : MonoBehaviour
{
	int maxHeight;
	int buildTime;

	public void StartAnimation(int _maxHeight, int _buildtime)
	{
		maxHeight = _maxHeight;
		transform.DOMoveY(maxHeight - 1, 1).SetEase(Ease.Linear);
	}
}
