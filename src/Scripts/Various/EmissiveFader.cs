/*
 * Once at start, tweens the renderer material's _EmissiveStrength toward fadeTo over fadeTime.
 */
using UnityEngine;
using DG.Tweening;

public class EmissiveFader : MonoBehaviour 
{
	public MeshRenderer go;

	public float fadeTo;
	public float fadeTime;

	void Start()
	{
		Material _mat = go.material;
		_mat.DOFloat(fadeTo, "_EmissiveStrength", fadeTime);
	}
}
