using DG.Tweening;
using UnityEngine;

// A side engine of an enemy's jetpack: when the jetpack is shot off, StartEngine throws the engine away in a random
// direction, spinning; ResetEngine puts it back on the jetpack (the engine parent) where it sat.
public class JetEnginesRandomAnimation : MonoBehaviour
{
	public float throwDistance = 6f;
	public float throwTime = 1.2f;

	private Vector3 localPosition;
	private Quaternion localRotation;

	void Awake()
	{
		localPosition = transform.localPosition;
		localRotation = transform.localRotation;
	}

	public void StartEngine()
	{
		transform.SetParent(null, true);
		Vector3 direction = new Vector3(Random.Range(-1f, 1f), Random.Range(0.5f, 1f), Random.Range(-1f, 1f)).normalized;
		transform.DOMove(transform.position + direction * throwDistance, throwTime).SetEase(Ease.OutQuad);
		transform.DORotate(new Vector3(Random.Range(-720f, 720f), Random.Range(-720f, 720f), 0), throwTime, RotateMode.FastBeyond360);
	}

	public void ResetEngine(Transform _parent)
	{
		transform.DOKill();
		transform.SetParent(_parent, false);
		transform.localPosition = localPosition;
		transform.localRotation = localRotation;
	}
}
