/*
 * Opens and closes the language dropdown by tweening its height, and uses the raycast blocker's
 * active state as the open flag. A left click on a closed list grows it by 40 units per available
 * language plus 30, and a second click collapses it to 0. An OnOptionsCloseAllValues event also
 * collapses it, but only while this component is enabled.
 */
using UnityEngine;
using I2.Loc;
using DG.Tweening;
using UnityEngine.EventSystems;

public class UIBtnMainMenuOptionsSelectLanguage : MonoBehaviour, IPointerDownHandler
{
    public RectTransform languagesDropdown;

    public GameObject raycastBlocker;

    public UIBtnMainMenuOptionsSelectLanguage()
    {
    }

    public void OnEnable()
    {
        EventManager.instance.AddListener<OnOptionsCloseAllValues>(this.Close);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<OnOptionsCloseAllValues>(this.Close);
    }

    public void Close(OnOptionsCloseAllValues _event)
    {
        this.languagesDropdown.DOSizeDelta(new Vector2(300f, 0f), 0.2f, false).SetUpdate(true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (!this.raycastBlocker.activeSelf)
            {
                // For example, 5 languages give 5 * 40 + 30 = 230 units of height, and the width
                // stays 300.
                this.languagesDropdown.DOSizeDelta(new Vector2(300f, (float)(LocalizationManager.GetAllLanguages(true).Count * 40 + 30)), 0.2f, false).SetUpdate(true);
                this.raycastBlocker.SetActive(true);
            }
            else
            {
                this.languagesDropdown.DOSizeDelta(new Vector2(300f, 0f), 0.2f, false).SetUpdate(true);
                this.raycastBlocker.SetActive(false);
            }
        }
    }
}
