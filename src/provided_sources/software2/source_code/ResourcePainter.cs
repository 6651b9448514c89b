/*
 * Runs a developer-only resource editor that is active only in dev mode, and only after a debug
 * mode event has turned debugging on. An OnGUI button switches an overhead editor camera on or
 * off. While the editor is on, Update casts a ray from the mouse every frame and snaps a preview
 * copy of the selected paint object to whole-unit x and z. Releasing the left button either places
 * a copy and records its position with the resources manager, or deletes a tagged resource under
 * the cursor. Right-drag pans the camera, the scroll wheel zooms it, and Save writes out the
 * recorded fields. DisableEditor depends on EnableEditor having run first, because only
 * EnableEditor looks up the canvas that DisableEditor shows again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourcePainter : MonoBehaviour
{
    public LayerMask layerMask;
    public Camera editorCamera;
    public GameObject[] paintObjects;
    public int selectedObject = 0;
    public GameObject currentPaintObject;

    /// <summary>
    /// Orthographic size of the editor camera, kept between 0 and 100 by Update.
    /// </summary>
    private float distance = 10.0f;
    private bool debugMode = false;
    private bool isEnabled = false;
    private bool canBePlaced = false;
    private bool panning;

    private Vector3 lastPosition;
    private Canvas uiCanvas;
    /// <summary>
    /// 0 means paint and 1 means delete; the paint and delete buttons in OnGUI set it.
    /// </summary>
    int brushMode = 0;

    private void OnEnable()
    {
        EventManager.instance.AddListener<DebugModeEvent>(EnableEditorDebug);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<DebugModeEvent>(EnableEditorDebug);
    }

    private void Start()
    {
        if (!CommandLineReader.DevMode)
        {
            // Turning the component off also runs OnDisable, which removes the debug listener, so
            // Update and OnGUI never run outside dev mode.
            this.enabled = false;
            return;
        }

    }

    private void EnableEditorDebug(DebugModeEvent _event)
    {
        debugMode = _event.enabled;
    }

    public void EnableEditor()
    {
        editorCamera.gameObject.SetActive(true);

        // Puts the camera 100 units above the level's landing point, keeping that point's x and z.
        editorCamera.transform.position = new Vector3(LevelManager.Instance.landingPoint.position.x, LevelManager.Instance.landingPoint.position.y + 100, LevelManager.Instance.landingPoint.position.z);
        if (currentPaintObject)
        {
            Destroy(currentPaintObject);
        }
        currentPaintObject = Instantiate(paintObjects[selectedObject]);
        // The preview is a trigger; placed clones set their collider back to non-trigger.
        currentPaintObject.GetComponent<SphereCollider>().isTrigger = true;

        isEnabled = true;
        EventManager.instance.Raise(new GlobalBuildGridEvent(true));
        uiCanvas = GameObject.Find("UICanvas").GetComponent<Canvas> ();
        // Hides the game UI while editing; DisableEditor shows it again.
        uiCanvas.enabled = false;
    }

    public void DisableEditor()
    {
        editorCamera.gameObject.SetActive(false);
        if (currentPaintObject)
        {
            Destroy(currentPaintObject);
        }
        isEnabled = false;
        EventManager.instance.Raise(new GlobalBuildGridEvent(false));
        // Switches the main camera to VertexLit for one second, then sets it to deferred shading.
        StartCoroutine(ChangeCameraRenderingPath());
        uiCanvas.enabled = true;
    }

    IEnumerator ChangeCameraRenderingPath()
    {
        Camera.main.renderingPath = RenderingPath.VertexLit;
        yield return new WaitForSeconds(1.0f);
        Camera.main.renderingPath = RenderingPath.DeferredShading;
    }

    public void Update()
    {
        if (!isEnabled || !debugMode)
        {
            return;
        }

        RaycastHit hit = new RaycastHit();
        Ray ray = editorCamera.ScreenPointToRay(Input.mousePosition);
        int x = 0;
        int z = 0;


        // A miss clears canBePlaced, so a click away from the masked layers does nothing.
        if (Physics.Raycast(ray, out hit, 1000f, layerMask.value))
        {
            if (currentPaintObject)
            {
                // The int cast truncates toward zero, so 3.7 snaps to 3 and -3.7 snaps to -3.
                x = (int)(hit.point.x / 1);
                z = (int)(hit.point.z / 1);
                currentPaintObject.transform.position = new Vector3(x, hit.point.y, z);
            }
            canBePlaced = true;
        }
        else
        {
            canBePlaced = false;
        }


        if (Input.GetMouseButtonUp(0))
        {
            if (canBePlaced)
            {
				switch (brushMode)
                {
                    case 0:
                        // Gives each clone a random yaw between -360 and 360 degrees at the
                        // preview's snapped position.
                        Quaternion rotation = Quaternion.Euler(new Vector3(currentPaintObject.transform.rotation.x, Random.Range(-360f, 360f), currentPaintObject.transform.rotation.z));
                        GameObject pObject = Instantiate(currentPaintObject, currentPaintObject.transform.position, rotation);
                        pObject.GetComponent<SphereCollider>().isTrigger = false;
                        ResourcesManager.Instance.resourceFields.fields.Add(currentPaintObject.transform.position);
                        break;
                    case 1:
                        // Only objects tagged "resource" are deleted, and their field is removed
                        // by world position before the object is destroyed.
                        if (hit.collider.gameObject.tag == "resource")
                        {
                            ResourcesManager.Instance.RemoveField(hit.collider.transform.position);
                            Destroy(hit.collider.gameObject);
                        }
                        break;
                }
            }
        }
        if (Input.GetMouseButtonDown(1))
        {
            panning = true;
            lastPosition = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(1))
        {
            panning = false;
        }
        if (panning)
        {
            Vector3 offset = Input.mousePosition - lastPosition;
            // Moves the camera opposite to the drag in its local space at 0.05 units per pixel, so
            // a 20-pixel drag shifts it 1 unit.
            editorCamera.transform.Translate(-offset.x * 0.05f, -offset.y * 0.05f, 0.0f);
            // Keeps x and y within ±100 and leaves z unchanged.
            editorCamera.transform.position = new Vector3(Mathf.Clamp(editorCamera.transform.position.x, -100.0f, 100.0f), Mathf.Clamp(editorCamera.transform.position.y, -100.0f, 100.0f), editorCamera.transform.position.z);
            lastPosition = Input.mousePosition;
        }

        // A positive scroll value lowers the size and zooms in; a value of 0.1 shrinks it by 1.
        distance -= Input.GetAxis("Mouse ScrollWheel") * 10;
        distance = Mathf.Clamp(distance, 0f, 100f);
        editorCamera.orthographicSize = distance;


    }

    public void OnGUI()
    {
        if (!debugMode)
        {
            return;
        }
        
        if (GUI.Button(new Rect(300, Screen.height - 50, 100, 50), (isEnabled ? "Exit editor" : "Resource editor")))
        {
            if (isEnabled)
            {
                DisableEditor();
            }
            else
            {
                EnableEditor();
            }
        }

        if (!isEnabled)
        {
            return;
        }

        if (GUI.Button(new Rect(Screen.width - 100, 10, 100, 25), "Save"))
        {
            ResourcesManager.Instance.SaveResourceFile();
        }


        if (GUI.Button(new Rect(10, 10, 100, 25), "paint"))
        {
            brushMode = 0;
            // Recreates the preview if delete mode destroyed it.
            if (!currentPaintObject)
            {
                currentPaintObject = Instantiate(paintObjects[selectedObject]);
                currentPaintObject.GetComponent<SphereCollider>().isTrigger = true;
            }
        }

        if (GUI.Button(new Rect(110, 10, 100, 25), "delete"))
        {
            brushMode = 1;
            if (currentPaintObject)
            {
                Destroy(currentPaintObject);
            }
        }
    }
}
