/*
 * Lets a tech-tree button drive its connecting-line animation from pointer events: entering calls
 * Activate and leaving calls Deactivate on the assigned UITechtreeLineAnimations, each guarded
 * against an unassigned reference. Click and enter also ask DBSystemManager for a pooled texture
 * keyed by id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.ComponentModel.Design;
using Calnolio;

using UnityEngine.EventSystems;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class UITechtreeButton_old : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{

	// variablen
	public UITechtreeLineAnimations lineAnim;
	public UIButton button;
	public int level;
	public string id = string.Empty;





	public void OnPointerClick(PointerEventData eventData)
	{
		var thumb = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObject", this.id);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (lineAnim != null)
		{
			lineAnim.Activate();
		}
		var thumb = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObject", this.id);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (lineAnim != null)
		{
			lineAnim.Deactivate();
		}
	}
}
