/*
 * Lets a GameObject satisfy IMove by forwarding orders to its Apex unit facade. Create attaches
 * the component and records the object's own transform as model. Move sends a destination and then
 * the preferred speed, and Stop halts the facade.
 */
using Apex.Steering.Components;
using Apex.WorldGeometry;
using Apex;
using Apex.Steering;
using UnityEngine;

public class UnitMove : MonoBehaviour, IMove
{
    public Transform model;
    public Vector3 targetPos;
    private Vector3 rndCirclePos;
    private static Apex.Units.IUnitFacade unitPath;

    private Vector3 lastTargetPosition;

    public float intervalRate = 0.5f;

    public static UnitMove Create(GameObject _obj)
    {
        UnitMove unitMove = _obj.AddComponent<UnitMove>();

        unitMove.model = _obj.GetComponent<Transform>();

        return unitMove;
    }

    public void Move(DataUnits.DataRow _data, Vector3 _targetPos)
    {
        Apex.Units.IUnitFacade unit = this.GetUnitFacade(true);
        unit.MoveTo(_targetPos, false);
        // The speed comes from the unit's data row _MoveSpeed and is applied right after the move
        // order to the same facade.
        unit.SetPreferredSpeed(_data._MoveSpeed);
    }

    public void Stop()
    {
        Apex.Units.IUnitFacade unit = this.GetUnitFacade(true);
        unit.Stop();
    }

    public void DeactivateMove()
    {
    }
}
