/*
 * Runs an open options slider. SetValue writes the value into the option that sliderType picks and
 * formats a percentage label. On every change it also refreshes the audio volumes and raises the
 * current brightness again. Releasing the pointer saves the options, marks the opening button
 * closed, hides the raycast blocker if one is set, and deactivates this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

public class UIBtnMainMenuOptionsSetSliderValue : MonoBehaviour, IPointerUpHandler
{
    public Text txt;

    public UIBtnMainMenuOptionsSlider btnOpenSlider;

    public GameObject raycastBlocker;

    public SliderType sliderType;
    public enum SliderType
    {
        brightness,
        master,
        music,
        soundfx,
        voice,
        ui,
        scrollspeed
    }

    public void SetValue(float _value)
    {
        switch (sliderType)
        {
            case SliderType.brightness:
                this.txt.text = Mathf.RoundToInt(_value).ToString() + "%";
                OptionsManager.Instance.options.brightness = _value;
                break;
            case SliderType.master:
                // The label reads 100% at 0 and 0% at minVolumeDB. For example, with minVolumeDB
                // at -80, a value of -40 gives 100 - 50 = 50%. The escaped percent sign in the
                // format prints as a literal, so the number is not scaled again.
                this.txt.text = (100f - _value * 100f / AudioManager.Instance.minVolumeDB).ToString("0.\\%");
                OptionsManager.Instance.options.masterVolume = _value;
                break;
            case SliderType.music:
                this.txt.text = (100f - _value * 100f / AudioManager.Instance.minVolumeDB).ToString("0.\\%");
                OptionsManager.Instance.options.musicVolume = _value;
                break;
            case SliderType.soundfx:
                this.txt.text = (100f - _value * 100f / AudioManager.Instance.minVolumeDB).ToString("0.\\%");
                OptionsManager.Instance.options.soundFXVolume = _value;
                break;
            case SliderType.voice:
                // Voice maps minVolumeDB through 10 onto 0% through 100%. With minVolumeDB at -80,
                // a value of -35 gives 45 * 100 / 90 = 50%.
                this.txt.text = ((_value - AudioManager.Instance.minVolumeDB) * (100.0f - 0) / (10.0f - AudioManager.Instance.minVolumeDB) + 0).ToString("0.\\%");
                OptionsManager.Instance.options.voiceVolume = _value;
                break;
            case SliderType.ui:
                this.txt.text = (100f - _value * 100f / AudioManager.Instance.minVolumeDB).ToString("0.\\%");
                OptionsManager.Instance.options.uiVolume = _value;
                break;
            case SliderType.scrollspeed:
                this.txt.text = Mathf.RoundToInt(_value).ToString() + "%";
                OptionsManager.Instance.options.scrollSpeed = _value;
                break;
        }
        AudioManager.Instance.UpdateVolume();
        EventManager.instance.Raise(new OnSetCameraBrightness(OptionsManager.instance.options.brightness));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OptionsManager.Instance.SaveOptions();
        this.btnOpenSlider.isOpen = false;
        if (raycastBlocker)
        {
            raycastBlocker.SetActive(false);
        }
        this.gameObject.SetActive(false);
    }
}
