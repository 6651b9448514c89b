// Stand-in for Apex Steering (Apex.Steering): no path finding or avoidance; a unit walks straight (on the ground plane, keeping its height) to each point
// of its move order at its preferred speed, faces where it goes (or what an OrientationComponent on it asks), and posts DestinationReached when there.
using System.Collections.Generic;
using Apex.Messages;
using Apex.Services;
using Apex.Units;
using UnityEngine;

namespace Apex.Steering
{
	public class SteerableUnitComponent : MonoBehaviour, IUnitFacade
	{
		public float preferredSpeed = 4f;
		public float arrivalDistance = 0.2f;
		readonly List<Vector3> path = new List<Vector3>();
		bool waiting;

		public Vector3 position { get { return this.transform.position; } }
		public Vector3 forward { get { return this.transform.forward; } }
		public Vector3? nextNodePosition { get { return this.path.Count > 0 ? this.path[0] : (Vector3?)null; } }
		public Vector3? finalDestination { get { return this.path.Count > 0 ? this.path[this.path.Count - 1] : (Vector3?)null; } }
		public AttributeMask attributes { get; set; }

		public void MoveTo(Vector3 position, bool append = false)
		{
			if (!append) this.path.Clear();
			this.path.Add(position);
		}
		public void Stop() { this.path.Clear(); }
		public void Wait() { this.waiting = true; }
		public void Resume() { this.waiting = false; }
		public void SetPreferredSpeed(float speed) { this.preferredSpeed = speed; }

		void Update()
		{
			if (this.path.Count == 0) return;
			var orientation = this.GetComponent<OrientationComponent>();
			var output = new OrientationOutput();
			if (orientation != null) orientation.GetOrientation(new SteeringInput { unit = this, deltaTime = Time.deltaTime }, output);
			if (this.path.Count == 0) return;
			Vector3 pos = this.transform.position, to = (this.path[0] - pos).OnlyXZ();
			Vector3 face = output.desiredOrientation != Vector3.zero ? output.desiredOrientation : to;
			if (face.OnlyXZ().sqrMagnitude > 1e-6f) this.transform.rotation = Quaternion.LookRotation(face.OnlyXZ());
			if (this.waiting) return;
			float step = this.preferredSpeed * Time.deltaTime;
			if (to.magnitude > step + this.arrivalDistance) { this.transform.position = pos + to.normalized * step; return; }
			this.transform.position = new Vector3(this.path[0].x, pos.y, this.path[0].z);
			this.path.RemoveAt(0);
			if (this.path.Count == 0) GameServices.messageBus.Post(new UnitNavigationEventMessage(this.gameObject, UnitNavigationEventMessage.Event.DestinationReached));
		}
	}

	public class SteeringInput
	{
		public IUnitFacade unit;
		public float deltaTime;
	}

	public class OrientationOutput
	{
		public Vector3 desiredOrientation;
		public float desiredAngularAcceleration;
	}

	public abstract class OrientationComponent : MonoBehaviour
	{
		public abstract void GetOrientation(SteeringInput input, OrientationOutput output);

		// the angular acceleration that turns the unit to the orientation within one step
		protected float GetAngularAcceleration(Vector3 targetOrientation, SteeringInput input)
		{
			float dt = Mathf.Max(input.deltaTime, 1e-4f);
			return Vector3.Angle(input.unit.forward, targetOrientation) * Mathf.Deg2Rad / (dt * dt);
		}
	}
}

namespace Apex.Steering.Components
{
	public class SteerForPursuitComponent : MonoBehaviour { }
}
