/*
 * Sets the material's _Color to startColor, tweens it to endColor over fadeTime, and then destroys
 * this GameObject when the tween completes.
 */
using UnityEngine;
using DG.Tweening;

public class ColorFader : MonoBehaviour
{
    public Material mat;
    public Color startColor;
    public Color endColor;
    public float fadeTime;

    void Start()
    {   
        mat.SetColor("_Color", startColor);
        mat.DOColor(endColor, "_Color", fadeTime).OnComplete(() =>
        {
            Complete();
        });
    }

    void Complete() 
    {
        Destroy(gameObject);
    }
}
