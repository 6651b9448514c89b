/*
 * Extends the UI Dropdown to track whether its list is open: clicking sets the flag and destroying
 * the list clears it. It can also apply a value twice, 0.05 s apart, so any change made between
 * the two sets is overwritten.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDifficultyDropdownExtension : Dropdown, UnityEngine.EventSystems.IPointerClickHandler, UnityEngine.EventSystems.IEventSystemHandler
{
	public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick(eventData);
		this.isOpen = true;
	}

	protected override void DestroyDropdownList(GameObject dropdownList)
	{
		base.DestroyDropdownList(dropdownList);
		this.isOpen = false;
	}

	public void RefreshDelayed(int _index)
	{
		base.StartCoroutine(this.RefreshIE(_index));
	}

	private IEnumerator RefreshIE(int _index)
	{
		this.value = _index;
		this.RefreshShownValue();
		yield return new WaitForSeconds(0.05f);
		this.value = _index;
		this.RefreshShownValue();
		yield break;
	}

	public bool isOpen;
}
