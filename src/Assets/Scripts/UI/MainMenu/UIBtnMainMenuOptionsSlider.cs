/*
 * Turns horizontal mouse drags, measured from where the drag began, into a slider value, and shows
 * or hides the slider on a click. While enabled it listens for OnOptionsCloseAllValues, so another
 * control can close it. It saves options through OptionsManager when a drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIBtnMainMenuOptionsSlider : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
    public Slider sliderValue;

    public float min;
    public float max;

    public GameObject raycastBlock;
    public GameObject slider;

    public bool isOpen;
    private Vector2 startMousePosition;
    private Vector2 mousePosition;

    public void OnEnable() {
        EventManager.instance.AddListener<OnOptionsCloseAllValues>(Close);
    }

    public void OnDisable() {
        EventManager.instance.RemoveListener<OnOptionsCloseAllValues>(Close);
    }

    public void Close(OnOptionsCloseAllValues _event) {
        slider.SetActive(false);
        isOpen = false;

    }

    /// <summary>
    /// A left click flips the slider's visibility, but the raycast blocker and isOpen flip on any
    /// button.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
            slider.SetActive(!isOpen);
        }

        if (raycastBlock) {
            raycastBlock.SetActive(!isOpen);
        }

        isOpen = !isOpen;

    }

    public void OnBeginDrag(PointerEventData eventData) {
        startMousePosition = Input.mousePosition;
        slider.SetActive(true);
        isOpen = true;
    }

    public void OnDrag(PointerEventData eventData) {
        float distance = 0f;

        // Moving the mouse right makes distance negative when max is positive; the sign is
        // reversed when max is zero or less.
        if (max > 0) {
            distance = startMousePosition.x - Input.mousePosition.x;
        } else {
            distance = -(startMousePosition.x - Input.mousePosition.x);
        }

        // Drags more than 51 pixels from the start point leave the value where it last was.
        if (distance <= 51 && distance >= -51) {
            // This works out to |distance - 50|. Distance 0 gives 50 and distance 20 gives 30.
            // Distance -50 gives 100, and -51 gives 101, which is clamped to 100.
            float percentage = Mathf.Abs((((distance * 200f) / 100f) - 100) * 0.5f);


            // Snaps within 1 of either end, so distance 49 or 51 gives exactly 0.
            if ((percentage <= 1)) {
                percentage = 0;
            } else if ((percentage >= 99)) {
                percentage = 1 * 100;
            }

            sliderValue.value = percentage * max / 100;
        }

    }

    /// <summary>
    /// isOpen is still true from OnBeginDrag here, so the raycast blocker is turned off before
    /// isOpen is cleared.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {
        slider.SetActive(false);

        if (raycastBlock) {
            raycastBlock.SetActive(!isOpen);
        }
        isOpen = false;
        OptionsManager.Instance.SaveOptions();
    }

}
