/*
 * On spawn, resets the text to its local origin, slides it 8 units along local Z while tinting it
 * orange, pauses, then fades it out.
 */
using DG.Tweening;
using UnityEngine;

public class levelUpText : MonoBehaviour
{
	private void OnSpawned()
	{
		this.textM.transform.localPosition = new Vector3(0f, 0f, 0f);
		Sequence sequence = DOTween.Sequence();
		sequence.Append(this.textM.transform.DOLocalMoveZ(8f, 0.2f, false));
		// Inserting at time zero runs the tint alongside the move rather than after it.
		sequence.Insert(0f, DOTween.To(() => this.textM.color, delegate(Color x)
		{
			this.textM.color = x;
		}, new Color(1f, 90f / 255f, 0f, 1f), 0.2f));
		sequence.AppendInterval(0.5f);
		sequence.Append(DOTween.To(() => this.textM.color, delegate(Color x)
		{
			this.textM.color = x;
		}, new Color(1f, 90f / 255f, 0f, 0f), 0.2f));
	}

	public TextMesh textM;
}
