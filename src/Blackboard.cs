using System;
using System.Collections.Generic;

namespace calnelio.FlowReactor
{
	// Values the nodes of a FlowReactor share, by key.
	[Serializable]
	public class Blackboard
	{
		private Dictionary<string, object> data = new Dictionary<string, object>();

		public T GetData<T>(string _key)
		{
			object value;
			return this.data.TryGetValue(_key, out value) && value is T ? (T)value : default(T);
		}

		public void SetData<T>(string _key, T _value)
		{
			this.data[_key] = _value;
		}
	}
}
