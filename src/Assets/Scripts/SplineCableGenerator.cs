/*
 * Builds a tube cable from a building to the nearest free connector slot of its connectedHub. The
 * points run in a straight line between the two ends, are dropped onto the ground by a downward
 * raycast, jittered sideways and handed to the SplineComputer. LateUpdate grows the tube by
 * raising clipTo, then switches both components off. The chosen slot is marked occupied and its
 * index kept, so selling the building or calling DestroyCableManually frees it before the cable
 * object is destroyed.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using MovementEffects;
using UnityEngine;
using Dreamteck.Splines;

public class SplineCableGenerator : MonoBehaviour 
{
	public Building building;
    public SplineComputer sc;
    public TubeGenerator tg;

    public float pointSize = 0.2f;

    /// <summary>
    /// The largest random offset, in world units, added to x and z of each inner point.
    /// </summary>
    public float jitter = 0.2f;

    public LayerMask layerMask;

    /// <summary>
    /// Index in connectedHub.cablePositions of the slot this cable holds; used to free that slot
    /// later.
    /// </summary>
    public int selectedCableIndex;

    void OnEnable()
	{
        EventManager.instance.AddListener<SellBuildingEvent>(DestroyCable);
    }

    void OnDisable()
	{
        EventManager.instance.RemoveListener<SellBuildingEvent>(DestroyCable);
    }

    public void GenerateCable (Building _building)
    {
		building = _building;

        Spline spline = new Spline(Spline.Type.Hermite, 0.5f);
        spline.precision = 0.7f;

        //compute which cable position fits the best
        float currentDistance = 0;
        // With a start of 1000, slots 1000 or more units away are never picked; if no free slot
        // qualifies, cableIndex stays 0 even when slot 0 is occupied.
        float nearestDistance = 1000;
        int cableIndex = 0;
        for (int i = 0; i < building.connectedHub.cablePositions.Count; i++)
        {
            currentDistance = Vector3.Distance(building.connectedHub.cablePositions[i].cablePos.position, building.prop.centerObject.transform.position);

            if (currentDistance < nearestDistance && !building.connectedHub.cablePositions[i].occupied)
            {
                nearestDistance = currentDistance;
                cableIndex = i;
            }
        }

        float range = Vector3.Distance(building.prop.centerObject.transform.position, building.connectedHub.cablePositions[cableIndex].cablePos.position);


        // One point per whole unit of distance: a range of 7.6 gives 7 points, indices 0 to 6. The
        // two ends are distinct points only when the range is at least 2.
        spline.points = new SplinePoint[(int)range];
        //position on the building
        spline.points[0] = new SplinePoint(ReturnPointOnTerrain(building.prop.centerObject.transform.position));
        spline.points[0].size = pointSize;

        building.connectedHub.cablePositions[cableIndex].occupied = true;
        if (building.connectedHub.cablePositions[cableIndex].flare != null)
        {
            building.connectedHub.cablePositions[cableIndex].flare.color = UIManager.Instance.globalWarningColor;
        }
        selectedCableIndex = cableIndex;

        //position on the hub tower
        spline.points[spline.points.Length - 1] = new SplinePoint(building.connectedHub.cablePositions[cableIndex].cablePos.position);
        spline.points[spline.points.Length - 1].size = pointSize;

		// With 7 points the step is 1/6, so inner points 1 to 5 sit at 1/6 to 5/6 of the way
		// between the ends.
		float step = 1 / (float)(spline.points.Length - 1);

        for(int i = 1; i < spline.points.Length - 1; i++)
        {
			Vector3 pos = Vector3.Lerp (spline.points[0].position, spline.points[spline.points.Length - 1].position,  step * i);
            spline.points[i] = new SplinePoint(ReturnPointOnTerrain (pos));
            spline.points[i].size = pointSize;
            // Jitter comes after the terrain projection, so x and z move while y keeps the height
            // found for the unjittered position.
            spline.points[i].position = new Vector3(spline.points[i].position.x + UnityEngine.Random.Range(-jitter, jitter),
                spline.points[i].position.y,
                spline.points[i].position.z + UnityEngine.Random.Range(-jitter, jitter));
        }

        sc.SetPoints(spline.points, SplineComputer.Space.World);
        // A clipTo of 0 hides the tube until LateUpdate reveals it.
        tg.clipTo = 0;
        Timing.RunCoroutine(WaitToParent());
	}

    IEnumerator<float> WaitToParent()
    {
        yield return Timing.WaitForSeconds(1f);
        // Unity's overloaded == makes a destroyed Building compare equal to null; in that case
        // every built hub rescans and the cable removes itself.
        if(building == null)
        {
            for (int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
            {
                if (BuildManager.Instance.buildedBuildings[i].isHub)
                {
                    BuildManager.Instance.buildedBuildings[i].hub.ForceSetupHUB();
                }
            }
            Destroy(this.gameObject);
        }
        else
        {
            try
            {
                // As a child of the building, the cable moves and is destroyed with it; any
                // exception here is swallowed.
                transform.parent = building.transform;
            }
            catch
            {

            }
        }
    }

	Vector3 ReturnPointOnTerrain(Vector3 _from)
    {
        RaycastHit hit;
		// The ray starts 20 units above the point and reaches 100 units down, so it finds surfaces
		// from 20 above to 80 below; on a miss the point comes back unchanged.
		Vector3 raySource = new Vector3(_from.x, _from.y + 20, _from.z);

        if (Physics.Raycast(raySource, -Vector3.up, out hit, 100, layerMask))
        {
            return hit.point;
        }
        else
        {
            return _from;
        }
    }

    void LateUpdate()
    {
        // Once both components are switched off below, this early return leaves the cable idle.
        if(!sc.enabled || !tg.enabled)
        {
            return;
        }

        if (tg.clipTo < 1)
        {
            // At 0.02 per frame the tube takes about 50 frames to appear fully.
            tg.clipTo += 0.02f;
        }
        else
        {
            sc.enabled = false;
            tg.enabled = false;
        }
    }


    /// <summary>
    /// The slot is freed and its flare restored only when the building still has a hub; the cable
    /// is destroyed in either case.
    /// </summary>
    public void DestroyCableManually()
    {
        if (building.connectedHub != null)
        {
            building.cableAvailable = false;

            building.connectedHub.cablePositions[selectedCableIndex].occupied = false;
            if (building.connectedHub.cablePositions[selectedCableIndex].flare != null)
            {
                building.connectedHub.cablePositions[selectedCableIndex].flare.color = UIManager.Instance.globalActiveColor;
            }
        }

        Destroy(gameObject);
    }

    void DestroyCable(SellBuildingEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            if (building.connectedHub != null)
            {
                building.cableAvailable = false;
                // Any exception while freeing the slot, such as a null flare, is swallowed, so the
                // cable is still destroyed.
                try
                {
                    building.connectedHub.cablePositions[selectedCableIndex].occupied = false;
                    building.connectedHub.cablePositions[selectedCableIndex].flare.color = UIManager.Instance.globalActiveColor;
                }
                catch
                {

                }
            }

            Destroy(gameObject);
        }
    }
}
