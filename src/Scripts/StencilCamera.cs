using UnityEngine;
using TMPro;
using DG.Tweening;


public class StencilCamera : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Camera.main needs a camera tagged MainCamera, otherwise this throws.
        Camera.main.clearStencilAfterLightingPass = true;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
