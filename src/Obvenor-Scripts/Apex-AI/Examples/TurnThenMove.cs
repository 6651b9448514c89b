using Apex.Steering;
using Apex.Units;
using UnityEngine;

namespace Apex.Examples.SceneSpecific.SteeringAndOrientation
{
    /// <summary>
    /// Makes a unit stop and turn on the spot before it moves along its path.
    /// </summary>
    public class TurnThenMove : OrientationComponent
    {
        public override void GetOrientation(SteeringInput input, OrientationOutput output)
        {
            IUnitFacade unit = input.unit;

            //Check if it has somewhere to go
            if (!unit.nextNodePosition.HasValue)
            {
                unit.Resume();

                //exit early
                return;
            }

            var toTargetNormalized = (unit.nextNodePosition.Value - unit.position).OnlyXZ().normalized;

            // Check if the direction of the unit deviates too much from the desired direction towards the target
            // If that is the case the unit waits and rotates in place first
            Vector3 toTarget = unit.nextNodePosition.Value - unit.position;
            // Vector2.Angle is unsigned, 0 to 180, and measured in the XZ plane only, so height
            // differences do not count.
            float angle = Vector2.Angle(new Vector2(toTarget.x, toTarget.z), new Vector2(unit.forward.x, unit.forward.z));
            if (angle > 10)
            {
                unit.Wait();
                Quaternion _quaternion = Quaternion.LookRotation(unit.nextNodePosition.Value - unit.position);
                // Each frame covers deltaTime*2 of the remaining turn. At 60 fps that is about
                // 3.3%, so the turn eases out.
                unit.transform.localRotation = Quaternion.Slerp(unit.transform.localRotation, _quaternion, Time.deltaTime * 2);

            }
            else
            {
                unit.Resume();
            }

            output.desiredOrientation = toTargetNormalized;
            output.desiredAngularAcceleration = this.GetAngularAcceleration(toTargetNormalized, input);
        }
    }
}
