/*
 * Keeps a cursor image at the mouse position plus an offset every frame and keeps it across scene
 * loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class MouseCursorUI : MonoBehaviour {

    public RawImage cursor;
    public Vector2 offset;

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update ()
    {
        cursor.transform.position = new Vector3(Input.mousePosition.x + offset.x, Input.mousePosition.y + offset.y, 0);
    }
}
