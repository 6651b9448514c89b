/*
 * On each LateUpdate, eases a lines marker vertically toward the row anchoredRect in a scrolled
 * list. When no row is set, it hides the marker through the canvas group.
 */
using UnityEngine;

public class UIMainMenuLoadGameLines : MonoBehaviour {
    public RectTransform lines;
    public CanvasGroup linesGroup;
    public RectTransform anchoredRect;
    public RectTransform scrollContent;
    public float speed;


    // Update is called once per frame
    void LateUpdate() {

        if (anchoredRect != null) {
            linesGroup.alpha = 1;
            // For example, a row at y -100 with the content scrolled to 50 gives 526 + (100 - 50)
            // = 576, so the target is -576. The Lerp with deltaTime * speed then eases toward it.
            float pos = 526 + (-anchoredRect.anchoredPosition.y - scrollContent.anchoredPosition.y);
            pos = -pos;
            lines.anchoredPosition = new Vector2(lines.anchoredPosition.x, Mathf.Lerp(lines.anchoredPosition.y, pos, Time.deltaTime * speed));
        } else {
            linesGroup.alpha = 0;
        }



    }
}
