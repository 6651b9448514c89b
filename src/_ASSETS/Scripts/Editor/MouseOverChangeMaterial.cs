/*
 * Sets the renderer material's "_Color" to the highlight color when the mouse enters the collider
 * and back to the normal color when it leaves.
 */
using UnityEngine;

public class MouseOverChangeMaterial : MonoBehaviour {

    public Material mat;
    public MeshRenderer renderer;
	public Color normalColor;
	public Color hightlightColor;

	private void OnMouseEnter() {
		renderer.material.SetColor("_Color", hightlightColor);
	}

	private void OnMouseExit() {
		renderer.material.SetColor("_Color", normalColor);
	}
}
