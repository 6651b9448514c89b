/*
 * Switches the send-crew and abort-send-crew buttons between 0 and 1, always setting them opposite
 * to each other, and labels the new send button. A left press toggles the setting. Any press then
 * raises OnOptionsCloseAllValues so open dropdowns collapse, and applies the options.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIBtnMainMenuOptionsSetSendCrew : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Text txtCurrentControl;

    public void Toggle()
    {
        // Send 0 becomes send 1 with abort 0, shown as the right mouse label. Send 1 becomes send
        // 0 with abort 1, shown as the left mouse label. Any other value changes nothing.
        switch (OptionsManager.Instance.options.sendCrew)
        {
            case 0:
                OptionsManager.Instance.options.sendCrew = 1;
                OptionsManager.Instance.options.abortSendCrew = 0;
                this.txtCurrentControl.text = LocalizationManager.GetTranslation("Options/RIGHTMOUSEKEY", true, 0, true, false, null, null).ToUpper();
                break;
            case 1:
                OptionsManager.Instance.options.sendCrew = 0;
                OptionsManager.Instance.options.abortSendCrew = 1;
                this.txtCurrentControl.text = LocalizationManager.GetTranslation("Options/LEFTMOUSEKEY", true, 0, true, false, null, null).ToUpper();
                break;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            Toggle();
        }
        EventManager.instance.Raise(new OnOptionsCloseAllValues());
        OptionsManager.Instance.Apply();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

    }

    public void OnPointerExit(PointerEventData eventData)
    {

    }
}
