/*
 * Draws a smoothed line for a unit's movement with a LineRenderer, rebuilding it at most once per
 * updateInterval seconds while doUpdate is set. OnEnable takes the unit facade from the parent
 * transform, so the object needs a parent. Each rebuild collects two or three points lifted by
 * yOffset, runs them four times through LineRendererCurver.Chaikin and writes the result into the
 * renderer.
 */
using UnityEngine;
using System.Collections.Generic;
using Apex.Units;
using Apex;

public class UIUnitPathVisualizer : MonoBehaviour
{
    public LineRenderer lr;
    public float updateInterval = 0.2f;
    public float yOffset = 1f;
    
    private Vector3 finalTargetPosition;
    private Vector3 centerPosition;
    private Vector3 tempPosition;
    private IUnitFacade unit;
    
    public bool doUpdate;
    private float nextUpdate;

    public void OnEnable()
    {
        unit = transform.parent.GetUnitFacade(true);
        doUpdate = true;
    }
    
    void Update ()
    {
        if (doUpdate && gameObject.activeSelf && Time.time > nextUpdate)
        {
            nextUpdate = Time.time + updateInterval;
            
            List<Vector3> movements = new List<Vector3>();
            
            // The destination joins the path only when it exists and lies more than 2 units from
            // finalTargetPosition; otherwise the line runs from the unit straight to
            // centerPosition.
            if (unit.finalDestination != null && Vector3.Distance(finalTargetPosition, unit.finalDestination.Value) > 2f)
            {
                lr.SetVertexCount(3);
                tempPosition = new Vector3(
                    unit.finalDestination.Value.x,
                    unit.finalDestination.Value.y,
                    unit.finalDestination.Value.z);
                
                
                movements.Add(new Vector3(transform.position.x, transform.position.y + yOffset, transform.position.z));
                movements.Add(new Vector3(tempPosition.x, tempPosition.y + yOffset, tempPosition.z));
                movements.Add(new Vector3(centerPosition.x, centerPosition.y + yOffset, centerPosition.z));
            }
            else
            {
                lr.SetVertexCount(2);
                movements.Add(new Vector3(transform.position.x, transform.position.y + yOffset, transform.position.z));
                movements.Add(new Vector3(centerPosition.x, centerPosition.y + yOffset, centerPosition.z));
            }
            
            Vector3[] points = new Vector3[0];
            
            points = movements.ToArray();

            // Each pass takes the previous pass's output; the vertex count is then set from the
            // final array so it matches however many points come back.
            for (int j = 0; j < 4; j++)
            {
                points = LineRendererCurver.Chaikin(points);
            }
            
            movements = new List<Vector3>(points);
            
            lr.SetVertexCount(movements.Count);

            for (int j = 0; j < movements.Count; j++)
            {
                lr.SetPosition(j, movements[j]);
            }
        }
    }


}
