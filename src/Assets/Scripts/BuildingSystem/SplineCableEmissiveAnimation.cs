using UnityEngine;

public class SplineCableEmissiveAnimation : MonoBehaviour
{
    public Material mat;
    public float scrollSpeed = 0.5f;

    // Update is called once per frame
    void Update()
    {
        // The offset grows without bound, and every renderer sharing mat scrolls together.
        float offset = Time.time * scrollSpeed;
        mat.SetTextureOffset("_MainTex", new Vector2(0, offset));
    }
}
