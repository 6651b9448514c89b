/*
 * Switches the mouse button for camera rotation or camera pan between the values 1 and 2, labelled
 * as the right and middle mouse keys. Each instance is paired with a partner through control2, and
 * every press toggles the partner too. Two paired settings that start on different buttons
 * therefore stay on different buttons after a left click. Reset only copies the stored value into
 * selected and must run before Toggle, because a value other than 1 or 2 makes Toggle do nothing.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIBtnMainMenuOptionsSetControl : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public UIBtnMainMenuOptionsSetControl control2;

    public Text txtCurrentControl;

    public Text txtOtherControl;

    public ToggleOptions toggleType;

    public int selected;
    public enum ToggleOptions
    {
        rotation,
        pan
    }

    public void Reset()
    {
        if (toggleType == ToggleOptions.rotation)
        {
            selected = OptionsManager.Instance.options.cameraRotation;
            return;
        }
        {
            selected = OptionsManager.Instance.options.cameraPan;
        }
    }

    public void Toggle()
    {
        // A value of 1 becomes 2 and 2 becomes 1, and the new value is written to whichever option
        // toggleType picks.
        switch (this.selected)
        {
            case 1:
                this.selected = 2;
                if (toggleType == ToggleOptions.rotation)
                {
                    OptionsManager.Instance.options.cameraRotation = 2;
                }
                else
                {
                    OptionsManager.Instance.options.cameraPan = 2;
                }

                this.txtCurrentControl.text = LocalizationManager.GetTranslation("Options/MIDDLEMOUSEKEY", true, 0, true, false, null, null).ToUpper();
                break;
            case 2:
                this.selected = 1;
                if (toggleType == ToggleOptions.rotation)
                {
                    OptionsManager.Instance.options.cameraRotation = 1;
                }
                else
                {
                    OptionsManager.Instance.options.cameraPan = 1;
                }
                this.txtCurrentControl.text = LocalizationManager.GetTranslation("Options/RIGHTMOUSEKEY", true, 0, true, false, null, null).ToUpper();
                break;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            Toggle();
        }
        // The partner toggles on any button, even when this control toggled only on a left click.
        this.control2.Toggle();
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
