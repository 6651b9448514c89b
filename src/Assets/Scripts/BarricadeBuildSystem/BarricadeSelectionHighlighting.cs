/*
 * Switches the renderer between its highlight and normal materials when Highlight or SetNormal is
 * called.
 */
using UnityEngine;

public class BarricadeSelectionHighlighting : MonoBehaviour
{
    public MeshRenderer rend;

    public Material matHighlight;
    public Material matNormal;

    public void Highlight()
    {
        rend.material = matHighlight;
    }

    public void SetNormal()
    {
        rend.material = matNormal;
    }
}
