/*
 * Shows and edits one hotkey binding, picked by id, in the options menu. A click asks the options
 * singleton to listen for a key and shows a prompt. When an OnOptionsHotkeyUpdateEvent arrives for
 * this id or for "ALL", the label is rebuilt from the singleton's hotkeysDict entry. The component
 * listens only while enabled, and a click is ignored while the singleton is already listening for
 * a key.
 */
using UnityEngine;
using DG.Tweening;
using I2.Loc;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIBtnMainMenuOptionsSetHotkey : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Text label;

    public string id;

    public void OnEnable()
    {
        EventManager.instance.AddListener<OnOptionsHotkeyUpdateEvent>(this.UpdateLabel);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<OnOptionsHotkeyUpdateEvent>(this.UpdateLabel);
    }

    private void UpdateLabel(OnOptionsHotkeyUpdateEvent _event)
    {
        // Using "ALL" lets one raised event refresh every enabled hotkey label at once.
        if (_event.id == this.id || _event.id == "ALL")
        {
            // The text starts as the localized "none", so an id missing from the dictionary, or an
            // entry with no first key, shows as unbound.
            string text = LocalizationManager.GetTranslation("Options/NONE", true, 0, true, false, null, null);
            OptionsManager.Hotkeys hotkeys = null;
            if (OptionsManager.Instance.hotkeysDict.TryGetValue(this.id, out hotkeys))
            {
                if (OptionsManager.Instance.hotkeysDict[this.id].firstKeycode != KeyCode.None)
                {
                    text = OptionsManager.Instance.hotkeysDict[this.id].firstKeycode.ToString().ToUpper();
                }
                // The second key is added only when both keys are set and they differ, which gives
                // text such as "LEFTSHIFT + A". A second key on its own is never shown.
                if (OptionsManager.Instance.hotkeysDict[this.id].secondKeycode != KeyCode.None && OptionsManager.Instance.hotkeysDict[this.id].firstKeycode != KeyCode.None && OptionsManager.Instance.hotkeysDict[this.id].firstKeycode != OptionsManager.Instance.hotkeysDict[this.id].secondKeycode)
                {
                    text = text + " + " + OptionsManager.Instance.hotkeysDict[this.id].secondKeycode.ToString().ToUpper();
                }

            }
            // Key names are translated after they are joined, so "LEFTSHIFT + A" becomes the
            // localized left shift name followed by " + A".
            text = this.ReplaceLocalized(text);
            this.label.text = text.ToUpper();
            // The check happens before upper-casing, so only an unbound entry matches the
            // localized none text and turns red. A bound key gets the same light colour as the
            // listening prompt.
            if (text == LocalizationManager.GetTranslation("Options/NONE", true, 0, true, false, null, null))
            {
                this.label.color = new Color(0.6666667f, 0.23529412f, 0.19607843f);
            }
            else
            {
                this.label.color = new Color(0.627451f, 1f, 0.92156863f);
            }
            // This restores the size 24 after the listening prompt set it to 18.
            this.label.fontSize = 24;

        }
    }

    /// <summary>
    /// Replaces substrings in the order written, so a later pattern can match only what the earlier
    /// replacements left. MOUSE0, MOUSE1 and MOUSE2 map to the left, right and middle mouse labels.
    /// "ALPHA" is removed, so a number-row key such as ALPHA1 reads as 1.
    /// </summary>
    private string ReplaceLocalized(string _text)
    {
        _text = _text.Replace("LEFTSHIFT", LocalizationManager.GetTranslation("Options/LEFTSHIFT", true, 0, true, false, null, null));
        _text = _text.Replace("LEFTALT", LocalizationManager.GetTranslation("Options/LEFTALT", true, 0, true, false, null, null));
        _text = _text.Replace("LEFTCONTROL", LocalizationManager.GetTranslation("Options/LEFTCONTROL", true, 0, true, false, null, null));
        _text = _text.Replace("RIGHTSHIFT", LocalizationManager.GetTranslation("Options/RIGHTSHIFT", true, 0, true, false, null, null));
        _text = _text.Replace("RIGHTALT", LocalizationManager.GetTranslation("Options/RIGHTALT", true, 0, true, false, null, null));
        _text = _text.Replace("RIGHTCONTROL", LocalizationManager.GetTranslation("Options/RIGHTCONTROL", true, 0, true, false, null, null));
        _text = _text.Replace("ESCAPE", LocalizationManager.GetTranslation("Options/ESCAPE", true, 0, true, false, null, null));
        _text = _text.Replace("SPACE", LocalizationManager.GetTranslation("Options/SPACE", true, 0, true, false, null, null));
        _text = _text.Replace("RETURN", LocalizationManager.GetTranslation("Options/RETURN", true, 0, true, false, null, null));
        _text = _text.Replace("BACKSPACE", LocalizationManager.GetTranslation("Options/BACKSPACE", true, 0, true, false, null, null));
        _text = _text.Replace("UPARROW", LocalizationManager.GetTranslation("Options/UPARROW", true, 0, true, false, null, null));
        _text = _text.Replace("DOWNARROW", LocalizationManager.GetTranslation("Options/DOWNARROW", true, 0, true, false, null, null));
        _text = _text.Replace("LEFTARROW", LocalizationManager.GetTranslation("Options/LEFTARROW", true, 0, true, false, null, null));
        _text = _text.Replace("RIGHTARROW", LocalizationManager.GetTranslation("Options/RIGHTARROW", true, 0, true, false, null, null));
        _text = _text.Replace("MOUSE0", LocalizationManager.GetTranslation("Options/LEFTMOUSEKEY", true, 0, true, false, null, null));
        _text = _text.Replace("MOUSE1", LocalizationManager.GetTranslation("Options/RIGHTMOUSEKEY", true, 0, true, false, null, null));
        _text = _text.Replace("MOUSE2", LocalizationManager.GetTranslation("Options/MIDDLEMOUSEKEY", true, 0, true, false, null, null));
        _text = _text.Replace("ALPHA", string.Empty);
        return _text;
    }

    public void OnPointerClick(PointerEventData _pointerData)
    {
        if (OptionsManager.Instance.listenToKey)
        {
            return;
        }
        // The prompt shown below stays until an update event for this id or "ALL" rebuilds the
        // label.
        OptionsManager.Instance.ListenToHotkey(this.id);
        this.label.color = new Color(0.627451f, 1f, 0.92156863f);
        this.label.text = LocalizationManager.GetTranslation("Options/PRESSANYKEY", true, 0, true, false, null, null);
        this.label.fontSize = 18;
    }

    public void OnPointerEnter(PointerEventData data)
    {
        this.label.rectTransform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f).SetUpdate(true);
    }

    public void OnPointerExit(PointerEventData data)
    {
        this.label.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetUpdate(true);
    }

}
