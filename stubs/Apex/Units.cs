// Stand-in for Apex Path's units (Apex.Units): a unit's facade is its SteerableUnitComponent; groups pass move orders to their units.
using System.Collections.Generic;
using Apex.Steering;
using Apex.Units;
using UnityEngine;

namespace Apex.Units
{
	public struct AttributeMask
	{
		public int value;
	}

	public interface IUnitFacade
	{
		Transform transform { get; }
		Vector3 position { get; }
		Vector3 forward { get; }
		Vector3? nextNodePosition { get; }
		Vector3? finalDestination { get; }
		AttributeMask attributes { get; }
		void MoveTo(Vector3 position, bool append = false);
		void Stop();
		void Wait();
		void Resume();
		void SetPreferredSpeed(float speed);
	}

	public class DefaultTransientUnitGroup
	{
		readonly List<IUnitFacade> units;

		public DefaultTransientUnitGroup(int capacity) { this.units = new List<IUnitFacade>(capacity); }

		// units whose object is gone leave the group
		List<IUnitFacade> Live { get { this.units.RemoveAll(u => (u as Object) == null); return this.units; } }
		public int count { get { return this.Live.Count; } }
		public IUnitFacade modelUnit { get { return this.count > 0 ? this.units[0] : null; } }
		public Vector3 centerOfGravity
		{
			get
			{
				Vector3 sum = Vector3.zero;
				foreach (IUnitFacade u in this.Live) sum += u.position;
				return this.units.Count > 0 ? sum / this.units.Count : sum;
			}
		}

		public void Add(IUnitFacade unit) { if (unit != null) this.units.Add(unit); }
		public void MoveTo(Vector3 position, bool append = false) { foreach (IUnitFacade u in this.Live) u.MoveTo(position, append); }
	}

	public static class UnitExtensions
	{
		// the facade of a behaviour's unit (files that import Apex.Units without Apex reach it here)
		public static IUnitFacade GetUnitFacade(this MonoBehaviour behaviour, bool createIfMissing = true) { return behaviour.gameObject.GetUnitFacade(createIfMissing); }
	}

	public class DefaultSteeringTransientUnitGroup : DefaultTransientUnitGroup
	{
		public DefaultSteeringTransientUnitGroup(int capacity) : base(capacity) { }
	}
}

namespace Apex
{
	public static class ApexExtensions
	{
		// the unit's facade; with createIfMissing a unit is made of the object (a SteerableUnitComponent is added)
		public static IUnitFacade GetUnitFacade(this GameObject go, bool createIfMissing = true)
		{
			var unit = go.GetComponent<SteerableUnitComponent>();
			return unit != null ? unit : createIfMissing ? go.AddComponent<SteerableUnitComponent>() : null;
		}
		public static IUnitFacade GetUnitFacade(this Component c, bool createIfMissing = true) { return c.gameObject.GetUnitFacade(createIfMissing); }

		public static Vector3 OnlyXZ(this Vector3 v) { return new Vector3(v.x, 0f, v.z); }
	}
}
