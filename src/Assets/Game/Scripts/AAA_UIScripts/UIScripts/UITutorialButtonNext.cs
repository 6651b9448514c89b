/*
 * Raises an OnGenericButtonNextEvent through EventManager whenever the attached UI element is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.ComponentModel.Design;
using Calnolio;

using UnityEngine.EventSystems;
using DG.Tweening;

public class UITutorialButtonNext : MonoBehaviour, IPointerClickHandler {

    public void OnPointerClick(PointerEventData eventData)
    {
        EventManager.instance.Raise(new OnGenericButtonNextEvent());
    }
}
