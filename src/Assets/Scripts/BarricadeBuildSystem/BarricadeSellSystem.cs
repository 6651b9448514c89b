/*
 * Polls the left mouse button each frame; neither branch runs any code.
 */
using UnityEngine;

public class BarricadeSellSystem : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            
        }
        else if(Input.GetMouseButtonUp(0))
        {

        }
    }
}
