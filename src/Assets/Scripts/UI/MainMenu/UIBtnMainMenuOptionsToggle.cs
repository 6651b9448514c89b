/*
 * Shows one boolean option from OptionsManager as a localized, upper-cased ON/OFF label on a
 * button, and flips it on a left click. onClickEvent can be bound to one of the Toggle methods
 * below; each inverts one field in OptionsManager.Instance.options and calls Apply. The label is
 * then redrawn by reading the field that the toggle enum selects. Reset does the same redraw
 * without changing anything, so the label matches the stored options when the button starts.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIBtnMainMenuOptionsToggle : MonoBehaviour, IPointerDownHandler {
    public Text txtBtn;
    public UnityEvent onClickEvent;
    /// <summary>
    /// When this is set, the label comes from the keys "Options/" + localizationOnTxt and
    /// "Options/" + localizationOffTxt instead of Options/ON and Options/OFF.
    /// </summary>
    public bool useLocalizationOnOffID;
    public string localizationOnTxt;
    public string localizationOffTxt;
    public bool defaultValue;
    /// <summary>
    /// Picks the field Toggle() reads for the label. It must be the same field the bound click
    /// handler flips, or the label will show another option's state.
    /// </summary>
    public OptionsToggle toggle;

    /// <summary>
    /// Text colours for the on and off states.
    /// </summary>
    Color colorOn = new Color(160 / 255f, 1f, 235 / 255f);
    Color colorOff = new Color(160 / 255f, 1, 235 / 255f);

    void Start() {

        Reset();
    }

    /// <summary>
    /// Redraws the label from the current options without changing them. The default ON/OFF
    /// translations are fetched first and are replaced only when useLocalizationOnOffID is set.
    /// </summary>
    public void Reset() {
        string localOn = LocalizationManager.GetTranslation("Options/ON").ToUpper();
        string localOff = LocalizationManager.GetTranslation("Options/OFF").ToUpper();

        if (useLocalizationOnOffID) {
            localOn = LocalizationManager.GetTranslation("Options/" + localizationOnTxt).ToUpper();
            localOff = LocalizationManager.GetTranslation("Options/" + localizationOffTxt).ToUpper();
        }

        if (Toggle()) {
            txtBtn.text = localOn;
            txtBtn.color = colorOn;
        } else {
            txtBtn.text = localOff;
            txtBtn.color = colorOff;
        }
    }

    /// <summary>
    /// onClickEvent runs only for the left button, but the label is redrawn for any button, so
    /// another button just redraws the current state.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
            // Runs before the redraw below, so Toggle() reads the value the handler has just
            // changed.
            onClickEvent.Invoke();

        }

        string localOn = LocalizationManager.GetTranslation("Options/ON").ToUpper();
        string localOff = LocalizationManager.GetTranslation("Options/OFF").ToUpper();

        if (useLocalizationOnOffID) {
            localOn = LocalizationManager.GetTranslation("Options/" + localizationOnTxt).ToUpper();
            localOff = LocalizationManager.GetTranslation("Options/" + localizationOffTxt).ToUpper();
        }

        if (Toggle()) {
            txtBtn.text = localOn;
            txtBtn.color = colorOn;
        } else {
            txtBtn.text = localOff;
            txtBtn.color = colorOff;
        }

    }

    //Options toggles
    public void ToggleFullscreen() {
        // Each Toggle method inverts one options field and then calls Apply. None of them update
        // the label; OnPointerDown does that after onClickEvent returns.
        OptionsManager.Instance.options.fullscreen = !OptionsManager.Instance.options.fullscreen;
        OptionsManager.Instance.Apply();

    }

    public void ToggleAntiAliasing() {
        OptionsManager.Instance.options.antialiasing = !OptionsManager.Instance.options.antialiasing;
        OptionsManager.Instance.Apply();
    }

    public void ToggleAmbienOcclusion() {
        OptionsManager.Instance.options.ambientocclusion = !OptionsManager.Instance.options.ambientocclusion;
        OptionsManager.Instance.Apply();
    }

    public void ToggleBloom() {
        OptionsManager.Instance.options.bloom = !OptionsManager.Instance.options.bloom;
        OptionsManager.Instance.Apply();

    }

    public void ToggleShadows() {
        OptionsManager.Instance.options.shadows = !OptionsManager.Instance.options.shadows;
        OptionsManager.Instance.Apply();
    }

    public void ToggleVolumetricLights() {
        OptionsManager.Instance.options.volumetricLights = !OptionsManager.Instance.options.volumetricLights;
        OptionsManager.Instance.Apply();
    }

    public void ToggleEdgePan() {
        OptionsManager.Instance.options.screenEdgePan = !OptionsManager.Instance.options.screenEdgePan;
        OptionsManager.Instance.Apply();
    }

    public void ToggleInvertRotation() {
        OptionsManager.Instance.options.invertRotation = !OptionsManager.Instance.options.invertRotation;
        OptionsManager.Instance.Apply();
    }

    public void ToggleInverPanning() {
        OptionsManager.Instance.options.invertPanning = !OptionsManager.Instance.options.invertPanning;
        OptionsManager.Instance.Apply();
    }

    public void ToggleInfoboxes() {
        OptionsManager.Instance.options.infoboxes = !OptionsManager.Instance.options.infoboxes;
        OptionsManager.Instance.Apply();
    }

    public void ToggleDOF() {
        OptionsManager.Instance.options.dof = !OptionsManager.Instance.options.dof;
        OptionsManager.Instance.Apply();
    }

    /// <summary>
    /// Besides flipping twitchModeActive, this sets musicVolume to -60 when the mode turns on and
    /// to -6 when it turns off, before calling Apply.
    /// </summary>
    public void ToggleTwitchMode() {
        OptionsManager.Instance.options.twitchModeActive = !OptionsManager.Instance.options.twitchModeActive;
        if (OptionsManager.Instance.options.twitchModeActive) {
            OptionsManager.Instance.options.musicVolume = -60;

        } else {
            OptionsManager.Instance.options.musicVolume = -6;

        }
        OptionsManager.Instance.Apply();

    }

    /// <summary>
    /// Returns the options field chosen by toggle. A value that matches none of the cases falls to
    /// default and reads as false, so the label shows OFF.
    /// </summary>
    bool Toggle() {
        bool _status = false;


        switch (toggle) {
            case OptionsToggle.fullscreen:
                _status = OptionsManager.Instance.options.fullscreen;

                break;
            case OptionsToggle.antialiasing:
                _status = OptionsManager.Instance.options.antialiasing;
                break;
            case OptionsToggle.ambientocclusion:
                _status = OptionsManager.Instance.options.ambientocclusion;
                break;
            case OptionsToggle.bloom:
                _status = OptionsManager.Instance.options.bloom;
                break;
            case OptionsToggle.shadows:
                _status = OptionsManager.Instance.options.shadows;
                break;
            case OptionsToggle.volumetricLights:
                _status = OptionsManager.Instance.options.volumetricLights;
                break;
            case OptionsToggle.edgepan:
                _status = OptionsManager.Instance.options.screenEdgePan;
                break;
            case OptionsToggle.invertrotation:
                _status = OptionsManager.Instance.options.invertRotation;
                break;
            case OptionsToggle.invertpanning:
                _status = OptionsManager.Instance.options.invertPanning;
                break;
            case OptionsToggle.infoboxes:
                _status = OptionsManager.Instance.options.infoboxes;
                break;
            case OptionsToggle.dof:
                _status = OptionsManager.Instance.options.dof;
                break;
            case OptionsToggle.twitchMode:
                _status = OptionsManager.Instance.options.twitchModeActive;
                break;
            default:
                break;
        }

        return _status;
    }

    /// <summary>
    /// One entry for each boolean option the label can show. edgepan maps to screenEdgePan and
    /// twitchMode to twitchModeActive; the rest map to the field of the same name.
    /// </summary>
    public enum OptionsToggle {
        fullscreen,
        antialiasing,
        ambientocclusion,
        bloom,
        shadows,
        volumetricLights,
        edgepan,
        invertrotation,
        invertpanning,
        infoboxes,
        dof,
        twitchMode
    }



}
