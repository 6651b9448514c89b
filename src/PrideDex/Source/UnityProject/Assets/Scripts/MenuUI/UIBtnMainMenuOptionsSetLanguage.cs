/*
 * Handles one entry in the language dropdown. A left click switches the current localization
 * language, but only if that language exists. Any press then updates the shown language name,
 * collapses the dropdown, hides the raycast blocker and applies the options. Hovering restores the
 * entry to full size and slides the shared lines to its y position, and leaving shrinks it to
 * 0.75.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UIBtnMainMenuOptionsSetLanguage : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public string language;

    public Text txtCurrentLanguage;

    public Text txtSelectedLanguage;

    public RectTransform languageDropdown;

    public RectTransform rect;

    public RectTransform lines;

    public GameObject raycastBlocker;

    public UIBtnMainMenuOptionsSetLanguage()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && LocalizationManager.HasLanguage(this.language, true, true, true))
        {
            I2.Loc.LocalizationManager.CurrentLanguage = this.language;
        }
        Debug.Log(this.language);
        // The label key is "Options/" plus the upper-cased language name, so "English" looks up
        // "Options/ENGLISH".
        this.txtSelectedLanguage.text = LocalizationManager.GetTranslation("Options/" + this.language.ToUpper(), true, 0, true, false, null, null).ToUpper();
        this.languageDropdown.DOSizeDelta(new Vector2(300f, 0), 0.2f, false).SetUpdate(true);
        this.raycastBlocker.SetActive(false);
        OptionsManager.Instance.Apply();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.rect.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetUpdate(true);
        this.lines.DOAnchorPosY(this.rect.anchoredPosition.y, 0.2f, false).SetUpdate(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.rect.DOScale(new Vector3(0.75f, 0.75f, 0.75f), 0.2f).SetUpdate(true);
    }
}
