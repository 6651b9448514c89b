/*
 * Carries one RectTransform, set by the constructor, for listeners of this type.
 */
using UnityEngine;
using Events;

public class OnOptionsEnterLoadButton : GameEvent
{
	public RectTransform rect;

	public OnOptionsEnterLoadButton(RectTransform _rect)
	{
		this.rect = _rect;
	}
}
