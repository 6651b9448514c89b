/*
 * Opens and closes the resolution list by tweening its height, and uses the raycast blocker's
 * active state as the open flag. The listener for OnOptionsCloseAllValues is added and removed
 * with enable and disable, so a disabled control ignores close requests.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class UIBtnMainMenuOptionsSelectResolution : MonoBehaviour, IPointerDownHandler
{
    public RectTransform resolutionPanel;

    public GameObject raycastBlocker;

    public UIBtnMainMenuOptionsSelectResolution()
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
        this.resolutionPanel.DOSizeDelta(new Vector2(300f, 0f), 0.2f, false).SetUpdate(true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (!this.raycastBlocker.activeSelf)
            {
                // The height is 40 per entry in the singleton's resolutions array plus 30, so 3
                // resolutions give 150 and an empty array gives 30.
                this.resolutionPanel.DOSizeDelta(new Vector2(300f, (float)(OptionsManager.Instance.resolutions.Length * 40 + 30)), 0.2f, false).SetUpdate(true);
                this.raycastBlocker.SetActive(true);
            }
            else
            {
                this.resolutionPanel.DOSizeDelta(new Vector2(300f, 0f), 0.2f, false).SetUpdate(true);
                this.raycastBlocker.SetActive(false);
            }
        }
    }
}
