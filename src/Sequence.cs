using System.Collections.Generic;
using UnityEngine;

namespace calnelio.FlowReactor
{
	// A sequence of a FlowReactor: its nodes, in order; the first node is where the sequence starts.
	public class Sequence : MonoBehaviour
	{
		public string sqname;

		/// <summary>
		/// Starts empty, so a sequence without nodes has no start node.
		/// </summary>
		public List<Node> nodes = new List<Node>();
	}
}
