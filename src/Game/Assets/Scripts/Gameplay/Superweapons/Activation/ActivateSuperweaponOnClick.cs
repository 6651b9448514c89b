/*
 * Collects clickCount target points from left clicks on pointerLayerMask. Each point gets a decal
 * sized to the weapon's range, and a line is drawn through all the points. The points are then
 * handed to the ISpecialWeapon on the same object, and the lock, used and achievement events are
 * raised. Before activation, a right click that moves the pointer less than 2 pixels before
 * release cancels placement, raises an abort event and destroys the object. HideUI and OnDestroy
 * remove the placed decals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class ActivateSuperweaponOnClick : MonoBehaviour {

    public string superweaponID;
    public Building building;
    public LayerMask pointerLayerMask;
    public FollowMouse followMouse;
    public LineRenderer lineRenderer;
    public GameObject icon;
    public GameObject decal;

    public int shootCount;
    public int clickCount;
    private int tmpClickCount;

    public bool deactivateFollowMouseOnClick = true;

    bool isEnabled;
    bool isActivated;
    Vector2 lastMousePos;

    List<Vector3> waypoints = new List<Vector3>();
    List<Vector3> waypointsLineRenderer = new List<Vector3>();
    List<GameObject> decals = new List<GameObject>();

    IEnumerator Start()
    {
        // Clicks are ignored until this delay passes, because isEnabled stays false until then.
        yield return new WaitForSeconds(0.1f);

        tmpClickCount = 0;

        decals = new List<GameObject>();
        waypoints = new List<Vector3>();
        waypointsLineRenderer = new List<Vector3>();

        isEnabled = true;
    }

    void LateUpdate()
    {
        if (Input.GetMouseButtonUp(0))
        {
            if (!isEnabled) return;

            // Clicks are counted even when the ray misses, so a miss still uses up one of the
            // clickCount clicks.
            tmpClickCount++;

            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if(Physics.Raycast(ray, out hit, 1000, pointerLayerMask))
            {
                if (decal != null)
                {
                    float range = building.GetOriginalFloat("_MaxRange");
                    GameObject go = Instantiate(decal, new Vector3(hit.point.x, hit.point.y + 0.1f, hit.point.z), decal.transform.rotation) as GameObject;
                    // The decal spans the weapon's diameter: a _MaxRange of 5 gives a scale of 10
                    // on every axis.
                    go.transform.localScale = new Vector3(range * 2, range * 2, range * 2);
                    decals.Add(go);
                }

                // Points are lifted 0.5 above the hit so the weapon path runs above the surface.
                waypoints.Add(new Vector3(hit.point.x, hit.point.y + 0.5f, hit.point.z));
                

                if(lineRenderer != null)
                {
                    AnimationCurve curve = new AnimationCurve();

                    for (var i = 0; i < waypoints.Count; i++)
                    {
                        // Key times spread the points over 0 to 1: with three points they fall at
                        // 0, 0.5 and 1, each at a width of twice the range.
                        curve.AddKey(i / (waypoints.Count - 1.0f), building.GetOriginalFloat("_MaxRange")*2);
                    }

                    lineRenderer.widthCurve = curve;

                    lineRenderer.SetVertexCount(waypoints.Count);
                    var index = 0;

                    for (int i = 0; i<waypoints.Count; i++)
                    {
                        lineRenderer.SetPosition(index, waypoints[i]);
                        index++;
                    }
                }
            }

            // This equality check fires once, because isEnabled is cleared right after and later
            // clicks return early.
            if (tmpClickCount == clickCount)
            {
                if (followMouse != null)
                {
                    // With deactivateFollowMouseOnClick true, the follower stops; with it false,
                    // the follower keeps following smoothly.
                    followMouse.enabled = !deactivateFollowMouseOnClick;
                    followMouse.smoothFollow = !deactivateFollowMouseOnClick;
                }

                ActivateSuperweapon(waypoints);
                isActivated = true;
                isEnabled = false;
            }

        }

        if (Input.GetMouseButtonDown(1))
            lastMousePos = Input.mousePosition;

        if(Input.GetMouseButtonUp(1))
        {
            float dist = Vector3.Distance(lastMousePos, Input.mousePosition);

            // Under 2 pixels counts as a click rather than a camera drag, and aborting is blocked
            // once the weapon has fired.
            if (dist < 2 && !isActivated)
            {
                EventManager.instance.Raise(new AbortSpecialWeaponEvent(superweaponID));
                UIManager.Instance.mainCameraRaycaster.enabled = true;

                Destroy(gameObject);
            }
        }
    }

    void ActivateSuperweapon(List<Vector3> _waypoints)
    {
        ISpecialWeapon superWeapon = GetComponent(typeof(ISpecialWeapon)) as ISpecialWeapon;
        superWeapon.ActivateWeapon(waypoints);

        // Only the building's first data ID is used for the research reset and the lock event.
        SuperweaponManager.Instance.ResetResearchState(building.dataID[0]);

        EventManager.instance.Raise(new LockSpecialWeaponsEvent(building.dataID[0]));
        EventManager.instance.Raise(new OnSuperweaponUsed(superweaponID));

        UIManager.Instance.mainCameraRaycaster.enabled = true;

        EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTSUPERWEAPON", false));
    }

    public void HideUI()
    {
        lineRenderer.enabled = false;

        for (var i = 0; i < decals.Count; i++)
        {
            Destroy(decals[i].gameObject);
        }
        decals = new List<GameObject>();
    }

    void OnDestroy()
    {
        for (var i = 0; i < decals.Count; i++)
        {
            Destroy(decals[i].gameObject);
        }
    }

}
