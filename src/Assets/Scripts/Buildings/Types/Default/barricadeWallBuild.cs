/*
 * Previews barricade wall segments between this post and nearby barricades while build mode is on.
 * Build-mode and build events start or stop a polling coroutine. Each pass casts four horizontal
 * rays, and for every direction whose ray hits a barricade-tagged collider it fills the gap with
 * ghost objects spaced one unit apart. Ghosts are kept in one list per direction and rebuilt only
 * when that direction's hit distance changes. When a building is placed, the current ghosts are
 * handed over to it instead of being destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class barricadeWallBuild : MonoBehaviour
{
    /// <summary>
    /// Layers the probe rays can hit; a hit counts only when the collider also carries the
    /// barricade tag.
    /// </summary>
    public LayerMask layerMask;
    /// <summary>
    /// Prefab cloned once per unit step of a gap; OnBuild reads a BarricadeGhostBuild component
    /// from each clone.
    /// </summary>
    public GameObject ghostBarricades;
    public Building building;

    /// <summary>
    /// Cast to int to index lastLengths in declaration order: left 0, right 1, forward 2, backward
    /// 3.
    /// </summary>
    private enum DirectionType
    {
        left,
        right,
        forward,
        backward
    }

    private DirectionType dir;

    /// <summary>
    /// Loop condition for Check; clearing it ends the coroutine at its next iteration, which then
    /// destroys all ghosts.
    /// </summary>
    private bool isActive = false;

    private List<GameObject> ghostsLeft = new List<GameObject>();
    private List<GameObject> ghostsRight = new List<GameObject>();
    private List<GameObject> ghostsForward = new List<GameObject>();
    private List<GameObject> ghostsBackward = new List<GameObject>();

    private float lastLength;
    /// <summary>
    /// Last previewed length per direction; Preview compares against it to skip rebuilds, and
    /// DestroyGhosts resets it to zeros.
    /// </summary>
    private float[] lastLengths = new float[4];

    private void OnEnable()
    {
        EventManager.instance.AddListener<BuildModeActiveEvent>(BuildModeActive);
        EventManager.instance.AddListener<BuildModeDeactiveEvent>(BuildModeDeactive);
        EventManager.instance.AddListener<OnBuildComplete>(BuildComplete);
        EventManager.instance.AddListener<BuildBuildingEvent>(OnBuild);
        EventManager.instance.AddListener<OnBuildEvent>(OnBuild2);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<BuildModeActiveEvent>(BuildModeActive);
        EventManager.instance.RemoveListener<BuildModeDeactiveEvent>(BuildModeDeactive);
        EventManager.instance.RemoveListener<OnBuildComplete>(BuildComplete);
        EventManager.instance.RemoveListener<BuildBuildingEvent>(OnBuild);
        EventManager.instance.RemoveListener<OnBuildEvent>(OnBuild2);
    }

    /// <summary>
    /// Only the event carrying this post's own id ends previewing.
    /// </summary>
    private void OnBuild2(OnBuildEvent _event)
    {
        if (building.instanceIDINT == _event.id)
        {
            isActive = false;
            DestroyGhosts();
        }
    }


    /// <summary>
    /// Runs for every BuildBuildingEvent, with no id check. Current ghosts are reparented under the
    /// event's transform, given its Building and told to wait for construction, so they outlive
    /// this preview.
    /// </summary>
    private void OnBuild(BuildBuildingEvent _event)
    {
        isActive = false;

        for (int i = 0; i < ghostsLeft.Count; i++)
        {
            ghostsLeft[i].transform.parent = _event.transform;
            BarricadeGhostBuild gGhost = ghostsLeft[i].GetComponent<BarricadeGhostBuild>();
            gGhost.building = _event.transform.GetComponent<Building>();
            gGhost.waitForBuild = true;
        }
        for (int i = 0; i < ghostsRight.Count; i++)
        {
            ghostsRight[i].transform.parent = _event.transform;
            BarricadeGhostBuild gGhost = ghostsRight[i].GetComponent<BarricadeGhostBuild>();
            gGhost.building = _event.transform.GetComponent<Building>();
            gGhost.waitForBuild = true;
        }
        for (int i = 0; i < ghostsForward.Count; i++)
        {
            ghostsForward[i].transform.parent = _event.transform;
            BarricadeGhostBuild gGhost = ghostsForward[i].GetComponent<BarricadeGhostBuild>();
            gGhost.building = _event.transform.GetComponent<Building>();
            gGhost.waitForBuild = true;
        }
        for (int i = 0; i < ghostsBackward.Count; i++)
        {
            ghostsBackward[i].transform.parent = _event.transform;
            BarricadeGhostBuild gGhost = ghostsBackward[i].GetComponent<BarricadeGhostBuild>();
            gGhost.building = _event.transform.GetComponent<Building>();
            gGhost.waitForBuild = true;
        }

        // Fresh lists drop the handed-over ghosts, so a later DestroyGhosts or Preview rebuild
        // cannot destroy them.
        ghostsLeft = new List<GameObject>();
        ghostsRight = new List<GameObject>();
        ghostsForward = new List<GameObject>();
        ghostsBackward = new List<GameObject>();

        if (!building.isBuilded && !building.isBuilding)
        {
            isActive = true;
            StartCoroutine(Check());
        }
    }

    private void BuildComplete(OnBuildComplete _event)
    {
    }

    /// <summary>
    /// Clones the object returned for BARRICADE from the DBGameObjects pool and places the clone at
    /// the given position.
    /// </summary>
    private void Build(Vector3 _pos)
    {
        GameObject go = DBSystemManager.Instance.ReturnGameObjectFromPool("DBGameObjects", "BARRICADE");
        GameObject child = GameObject.Instantiate(go) as GameObject;
        child.transform.position = _pos;
    }

    private void BuildModeDeactive(BuildModeDeactiveEvent _event)
    {
        DestroyGhosts();
        isActive = false;
    }

    /// <summary>
    /// A finished post shows no preview; otherwise stale ghosts are cleared before a new polling
    /// loop starts.
    /// </summary>
    private void BuildModeActive(BuildModeActiveEvent _event)
    {
        if (building.isBuilded)
        {
            return;
        }
        DestroyGhosts();
        isActive = true;
        StartCoroutine(Check());
    }

    private IEnumerator Check()
    {
        while (isActive)
        {
            // Waiting frame by frame until 0.05 seconds of game time have passed spaces out the
            // raycasts.
            float _startTime = Time.time;
            while (Time.time < _startTime + 0.05f)
            {
                yield return null;
            }

            bool _hitOK = false;
            bool _hitL = false, _hitR = false, _hitF = false, _hitB = false;
            // Rays start half a unit above the pivot, while ghosts are placed at pivot height.
            Vector3 _raycastPos = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
            RaycastHit _hitLeft;
            // Rays reach at most 10 units, so a barricade further away produces no preview in that
            // direction.
            if (Physics.Raycast(_raycastPos, Vector3.left, out _hitLeft, 10, layerMask))
            {
                if (_hitLeft.collider.transform.tag == "barricade")
                {
                    _hitOK = _hitL = true;
                    Vector3 _fwd = _hitLeft.point - _raycastPos;
                    Debug.DrawRay(_raycastPos, _fwd, Color.green);
                    // Example: a barricade hit at 3.7 units passes length 3.7, giving three ghosts
                    // at 1, 2 and 3 units out.
                    Preview(_hitLeft.distance, Vector3.left, DirectionType.left);
                }
            }
            RaycastHit _hitRight;
            if (Physics.Raycast(_raycastPos, Vector3.right, out _hitRight, 10, layerMask))
            {
                if (_hitRight.collider.transform.tag == "barricade")
                {
                    _hitOK = _hitR = true;
                    Vector3 _fwd = _hitRight.point - _raycastPos;
                    Debug.DrawRay(_raycastPos, _fwd, Color.green);
                    Preview(_hitRight.distance, Vector3.right, DirectionType.right);
                }
            }
            RaycastHit _hitForward;
            if (Physics.Raycast(_raycastPos, Vector3.forward, out _hitForward, 10, layerMask))
            {
                if (_hitForward.collider.transform.tag == "barricade")
                {
                    _hitOK = _hitF = true;
                    Vector3 _fwd = _hitForward.point - _raycastPos;
                    Debug.DrawRay(_raycastPos, _fwd, Color.green);
                    Preview(_hitForward.distance, Vector3.forward, DirectionType.forward);
                }
            }
            RaycastHit _hitBackward;
            if (Physics.Raycast(_raycastPos, -Vector3.forward, out _hitBackward, 10, layerMask))
            {
                if (_hitBackward.collider.transform.tag == "barricade")
                {
                    _hitOK = _hitB = true;
                    Vector3 _fwd = _hitBackward.point - _raycastPos;
                    Debug.DrawRay(_raycastPos, _fwd, Color.green);
                    Preview(_hitBackward.distance, -Vector3.forward, DirectionType.backward);
                }
            }

            // Directions without a barricade hit get length 0, which removes their ghosts if a
            // length was previewed before.
            if (!_hitL) Preview(0, Vector3.left, DirectionType.left);
            if (!_hitR) Preview(0, Vector3.right, DirectionType.right);
            if (!_hitF) Preview(0, Vector3.forward, DirectionType.forward);
            if (!_hitB) Preview(0, -Vector3.forward, DirectionType.backward);

            // With no hit anywhere, all ghosts go and lastLengths is zeroed, so the next hit
            // rebuilds even at an unchanged distance.
            if (!_hitOK)
            {
                DestroyGhosts();
            }

            yield return null;
        }
        DestroyGhosts();
    }

    /// <summary>
    /// Rebuilds one direction only when its float length differs from the stored one: old ghosts
    /// are destroyed and (int)_length new ones spawned, the j-th at j+1 units along _dir with the
    /// prefab's own rotation.
    /// </summary>
    private void Preview(float _length, Vector3 _dir, DirectionType _type)
    {
        if (_length != lastLengths[(int)_type])
        {
            switch (_type)
            {
                case DirectionType.left:
                    for (int i = 0; i < ghostsLeft.Count; i++)
                    {
                        Destroy(ghostsLeft[i]);
                    }
                    ghostsLeft = new List<GameObject>();
                    // The cast truncates, so 0.9 yields no ghost and 2.99 yields two.
                    for (int j = 0; j < (int)_length; j++)
                    {
                        GameObject child = GameObject.Instantiate(ghostBarricades, transform.position + _dir * (j + 1), ghostBarricades.transform.rotation) as GameObject;
                        ghostsLeft.Add(child);
                    }
                    break;
                case DirectionType.right:
                    for (int i = 0; i < ghostsRight.Count; i++)
                    {
                        Destroy(ghostsRight[i]);
                    }
                    ghostsRight = new List<GameObject>();
                    for (int j = 0; j < (int)_length; j++)
                    {
                        GameObject child = GameObject.Instantiate(ghostBarricades, transform.position + _dir * (j + 1), ghostBarricades.transform.rotation) as GameObject;
                        ghostsRight.Add(child);
                    }
                    break;
                case DirectionType.forward:
                    for (int i = 0; i < ghostsForward.Count; i++)
                    {
                        Destroy(ghostsForward[i]);
                    }
                    ghostsForward = new List<GameObject>();
                    for (int j = 0; j < (int)_length; j++)
                    {
                        GameObject child = GameObject.Instantiate(ghostBarricades, transform.position + _dir * (j + 1), ghostBarricades.transform.rotation) as GameObject;
                        ghostsForward.Add(child);
                    }
                    break;
                case DirectionType.backward:
                    for (int i = 0; i < ghostsBackward.Count; i++)
                    {
                        Destroy(ghostsBackward[i]);
                    }
                    ghostsBackward = new List<GameObject>();
                    for (int j = 0; j < (int)_length; j++)
                    {
                        GameObject child = GameObject.Instantiate(ghostBarricades, transform.position + _dir * (j + 1), ghostBarricades.transform.rotation) as GameObject;
                        ghostsBackward.Add(child);
                    }
                    break;
            }
            lastLength = _length;
            lastLengths[(int)_type] = _length;
        }
    }

    /// <summary>
    /// Destroys every ghost in all four lists, replaces the lists with empty ones and zeroes
    /// lastLengths so any later nonzero length triggers a rebuild.
    /// </summary>
    private void DestroyGhosts()
    {
        if (ghostsLeft != null)
        {
            for (int i = 0; i < ghostsLeft.Count; i++)
            {
                Destroy(ghostsLeft[i]);
            }
        }
        if (ghostsRight != null)
        {
            for (int i = 0; i < ghostsRight.Count; i++)
            {
                Destroy(ghostsRight[i]);
            }
        }
        if (ghostsForward != null)
        {
            for (int i = 0; i < ghostsForward.Count; i++)
            {
                Destroy(ghostsForward[i]);
            }
        }
        if (ghostsBackward != null)
        {
            for (int i = 0; i < ghostsBackward.Count; i++)
            {
                Destroy(ghostsBackward[i]);
            }
        }

        ghostsLeft = new List<GameObject>();
        ghostsRight = new List<GameObject>();
        ghostsForward = new List<GameObject>();
        ghostsBackward = new List<GameObject>();
        lastLengths = new float[4];
    }
}
