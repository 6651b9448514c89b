/*
 * Unity component that holds a RingMenu reference; its OnGUI callback draws nothing.
 */
using UnityEngine;

public class RingMenuTest : MonoBehaviour
{
    public RingMenu menu;

    private void OnGUI()
    {
    }
}
