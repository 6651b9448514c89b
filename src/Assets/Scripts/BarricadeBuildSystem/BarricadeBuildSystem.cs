/*
 * Lets the player drag out a straight barricade line on a one-unit grid. Each frame this object
 * snaps to the cell under the mouse. While the left button is held over a buildable cell, it drops
 * a start ghost and looks along the four axes for a barricade start within wallDistance. Preview
 * fills the cells in between with ghosts coloured by affordability, Finalize builds the affordable
 * ones on release, and a short right click calls Abort, which tears everything down and destroys
 * this object. The ghost lists, totalCosts and lastDistance are shared by Preview, DestroyGhosts
 * and Finalize.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

public class BarricadeBuildSystem : MonoBehaviour
{
    public string gridLayerName;

    public LayerMask gridLayerMask;
    public LayerMask barricadeStartLayerMask;

    public MeshRenderer meshRend;
    public Material matOK;
    public Material matNotOK;

    public GameObject inbetweenGhostOK;
    public GameObject inbetweenGhostNotOK;

    public GameObject startGhost;
    private GameObject startGhostTmp;

    private float x;
    private float z;

    /// <summary>
    /// Longest reach, in units, of the four side rays in CheckInbetween.
    /// </summary>
    public int wallDistance = 20;

    /// <summary>
    /// Preview rebuilds only when a new distance differs from this, and DestroyGhosts sets -1 so
    /// the next call always rebuilds.
    /// </summary>
    private float lastDistance;

    /// <summary>
    /// True from the first held frame over a buildable cell until Finalize, so the start ghost is
    /// placed only once per drag.
    /// </summary>
    private bool buildMode;

    List<GameObject> ghostsOK = new List<GameObject>();
    List<GameObject> ghostsNotOK = new List<GameObject>();

    private int totalCosts;
    private float price;

    private Vector2 lastMousePos;

    void Start()
    {
        // Cast to int wherever it is summed, so a price of 12.7 counts as 12.
        price = DBSystemManager.Instance.ReturnFloatValue(nameof(DBGlobal), "BARRICADE", "_BuildCosts");
        BuildManager.Instance.buildMode = true;
    }

    void Update()
    {
        Snap();       

        // GetMouseButton is also true on the press frame, so the else branch sees only the release
        // frame.
        if (Input.GetMouseButton(0))
        {
            UnitSelection.Instance.enableDragSelection = false;

            if (BuildCheck(this.transform.position) == true)
            {
                if (buildMode == false)
                {
                    PlaceStartWall();
                }

                buildMode = true;
                CheckInbetween();            
            }                  
        }
        else if (Input.GetMouseButtonUp(0))
        {
            UnitSelection.Instance.enableDragSelection = true;

            if (buildMode == true)
            {
                Finalize();
            }
        }

        if (Input.GetMouseButtonDown(1))
        {
            lastMousePos = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(1))
        {
            float dis = Vector3.Distance(lastMousePos, Input.mousePosition);
            // A right release under 12 pixels from the press counts as a click and cancels; longer
            // drags leave building running.
            if(dis < 12)
            {
                Abort();
            }
        }   
    }

    /// <summary>
    /// Raises BuildModeDeactiveEvent, which removes listening BarricadeGhostBuild objects unless
    /// they wait for a build, then destroys the start ghost and this object.
    /// </summary>
    void Abort()
    {
        BuildManager.Instance.isWall = false;
        BuildManager.Instance.buildMode = false;
        UnitSelection.Instance.enableDragSelection = true;
        EventManager.instance.Raise(new BuildModeDeactiveEvent());

        if (startGhostTmp != null)
        {
            Destroy(startGhostTmp.gameObject);
        }

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Rounds the grid hit up to the next whole coordinate and subtracts 0.5 to reach the cell
    /// centre: x 2.3 becomes 3 and then 2.5, while x -2.3 truncates to -2 and then -2.5. Without a
    /// grid hit the position is left as it was.
    /// </summary>
    void Snap()
    {
        Ray mouseray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();


        if (Physics.Raycast(mouseray, out hit, 1000f, gridLayerMask))
        {
            if (hit.point.x < 0)
            {
                x = (int)(hit.point.x / 1f);
            }
            else
            {
                x = (int)(hit.point.x / 1f + 1);
            }

            x = x * 1f;

            if (hit.point.z < 0)
            {
                z = (int)(hit.point.z / 1f);
            }
            else
            {
                z = (int)(hit.point.z / 1f + 1);
            }

            z = z * 1f;

            this.transform.position = new Vector3(x - 0.5f, hit.point.y, z - 0.5f);
        }
    }

    /// <summary>
    /// Casts down from 10 units above the point for up to 100 units on all layers, so the first
    /// collider hit must itself be grid or on the BarricadeStart layer; anything else in the way,
    /// or no hit, fails the check.
    /// </summary>
    bool BuildCheck(Vector3 _pos)
    {
        RaycastHit _hit;
        Vector3 _raycastStart = new Vector3(_pos.x, _pos.y + 10, _pos.z);

        if (Physics.Raycast(_raycastStart, -Vector3.up, out _hit, 100))
        {
            if (_hit.collider.gameObject.layer == LayerMask.NameToLayer(gridLayerName))
            {
                return true;
            }
            else if (LayerMask.LayerToName(_hit.collider.gameObject.layer) == "BarricadeStart")
            {
                return true;
            }
            else
                return false;
        }
        else
        {
            return false;
        }
    }

    void PlaceStartWall()
    {
        
        GameObject _go = Instantiate(startGhost, transform.position, startGhost.transform.rotation);
        startGhostTmp = _go;
    }

    /// <summary>
    /// Rays start half a unit above the cell and are tried in the order left, right, forward, back.
    /// The first one that hits a tagged barricade start previews that line and the rest are
    /// skipped; if none does, the preview is cleared.
    /// </summary>
    void CheckInbetween()
    {
        bool _check = false;
        RaycastHit _hitLeft;
        RaycastHit _hitRight;
        RaycastHit _hitMin;
        RaycastHit _hitMax;
        Vector3 _raycastMove;
        Vector3 _raycastMoveUp;
        

        _raycastMove = transform.position;
        _raycastMoveUp = new Vector3(_raycastMove.x, transform.position.y + 0.5f, transform.position.z);

        if (_check == false && Physics.Raycast(_raycastMoveUp, Vector3.left, out _hitLeft, wallDistance, barricadeStartLayerMask))
        {
            if (_hitLeft.collider.transform.tag == "barricadeStart")
            {
                _check = true;
                Vector3 _right = _hitLeft.point - _raycastMoveUp;
                Debug.DrawRay(_raycastMoveUp, _right, Color.green);
                Preview(_hitLeft.distance, Vector3.left);
            }
        }

        if (_check == false && Physics.Raycast(_raycastMoveUp, Vector3.right, out _hitRight, wallDistance, barricadeStartLayerMask))
        {
            if (_hitRight.collider.transform.tag == "barricadeStart")
            {
                _check = true;
                Vector3 _right = _hitRight.point - _raycastMoveUp;
                Debug.DrawRay(_raycastMoveUp, _right, Color.green);
                Preview(_hitRight.distance, Vector3.right);
            }
        }

        if (_check == false && Physics.Raycast(_raycastMoveUp, Vector3.forward, out _hitMin, wallDistance, barricadeStartLayerMask))
        {
            if (_hitMin.collider.transform.tag == "barricadeStart")
            {
                _check = true;
                Vector3 _min = _hitMin.point - _raycastMoveUp;
                Debug.DrawRay(_raycastMoveUp, _min, Color.green);
                Preview(_hitMin.distance, Vector3.forward);
            }
        }

        if (_check == false && Physics.Raycast(_raycastMoveUp, -Vector3.forward, out _hitMax, wallDistance, barricadeStartLayerMask))
        {
            if (_hitMax.collider.transform.tag == "barricadeStart")
            {
                _check = true;
                Vector3 _max = _hitMax.point - _raycastMoveUp;
                Debug.DrawRay(_raycastMoveUp, _max, Color.green);
                Preview(_hitMax.distance, -Vector3.forward);
            }
        }

        if (_check == false)
        {
            DestroyGhosts();
        }
    }

    /// <summary>
    /// Walks from the far end toward the cursor: a distance of 3.4 gives i = 3 down to 0, which
    /// means cells 4, 3, 2 and 1 units away. Each buildable cell adds one price, so when credits
    /// run short the far cells stay OK and the near ones turn NotOK.
    /// </summary>
    void Preview(float _distance, Vector3 _dir)
    {
        if (_distance != lastDistance)
        {
            DestroyGhosts();
            totalCosts = 0;

            for (int i = (int)_distance; i >= 0; i--)
            {
                if (BuildCheck(transform.position + (_dir * (i + 1))) == true)
                {
                    RaycastHit hit;
                    Vector3 newPos = transform.position + (_dir * (i + 1));
                    Vector3 _raycastPos = new Vector3(newPos.x, newPos.y + 10, newPos.z);
                    Vector3 rayPos = transform.position + (_dir * (i + 1));

                    // Drops the ghost onto the grid surface; without a grid hit it keeps the
                    // cursor's height.
                    if (Physics.Raycast(_raycastPos, -Vector3.up, out hit, 100, gridLayerMask))
                    {
                        rayPos = hit.point;
                    }


                    totalCosts += (int)price;

                    if (totalCosts <= ResourcesManager.Instance.prop.credits)
                    {
                        GameObject _go = Instantiate(inbetweenGhostOK, rayPos, inbetweenGhostOK.transform.rotation);
                        ghostsOK.Add(_go);
                    }
                    else
                    {
                        GameObject _go = Instantiate(inbetweenGhostNotOK, rayPos, inbetweenGhostNotOK.transform.rotation);
                        ghostsNotOK.Add(_go);
                    }                                        
                }
            }

            // One more price for the cursor cell itself, so the cursor's material shows whether
            // the whole line is affordable.
            totalCosts += (int)price;

            if (totalCosts <= ResourcesManager.Instance.prop.credits)
            {
                meshRend.material = matOK;
            }
            else
            {
                meshRend.material = matNotOK;
            }
            EventManager.instance.Raise(new SubtractResourcesEvent(totalCosts, 0, 0, 0));
            lastDistance = _distance;
        }
    }

    /// <summary>
    /// Leaves totalCosts at one price, the cost of the cursor cell alone, and clears lastDistance
    /// so the next Preview rebuilds.
    /// </summary>
    void DestroyGhosts()
    {
        for (int i = 0; i < ghostsOK.Count; i++)
        {
            Destroy(ghostsOK[i]);
        }

        for (int i = 0; i < ghostsNotOK.Count; i++)
        {
            Destroy(ghostsNotOK[i]);
        }

        ghostsOK.Clear();
        ghostsNotOK.Clear();
        lastDistance = -1f;
        totalCosts = (int)price;
    }

    /// <summary>
    /// Builds one barricade at each OK ghost, shifted back by the half unit Snap added, and
    /// discards the NotOK ghosts. The cursor cell is built only if the total fits the credits as
    /// read after the line's cells are built.
    /// </summary>
    void Finalize()
    {
        for (int i = 0; i < ghostsOK.Count; i++)
        {
            if (ghostsOK[i] != null)
            {
                Vector3 newPosi = new Vector3(ghostsOK[i].transform.position.x - 0.5f, ghostsOK[i].transform.position.y, ghostsOK[i].transform.position.z - 0.5f);
                BuildManager.Instance.BuildInstant("BARRICADEINBETWEEN", newPosi);               
            }
        }

        if (totalCosts <= ResourcesManager.Instance.prop.credits)
        {
            Vector3 newPos = new Vector3(transform.position.x - 0.5f, transform.position.y, transform.position.z - 0.5f);
            BuildManager.Instance.BuildInstant("BARRICADEINBETWEEN", newPos);           
        }

        EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
        DestroyGhosts();
        Destroy(startGhostTmp);
        buildMode = false;


        // If credits no longer cover a single cell, build mode ends entirely; otherwise this
        // object stays for another drag.
        if (price > ResourcesManager.Instance.prop.credits)
        {
            Abort();
        }        
    }   
}
