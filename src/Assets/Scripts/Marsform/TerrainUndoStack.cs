using System.Collections.Generic;

namespace Marsform
{
	// Undo history of the terrain editor: a stack that keeps only the newest states (heightmaps are large),
	// dropping the oldest when full. Pop on an empty stack gives default(T).
	public class TerrainUndoStack<T>
	{
		private const int capacity = 20;
		private LinkedList<T> items = new LinkedList<T>();

		public void Push(T _item)
		{
			items.AddFirst(_item);
			if (items.Count > capacity)
			{
				items.RemoveLast();
			}
		}

		public T Pop()
		{
			if (items.Count == 0)
			{
				return default(T);
			}
			T item = items.First.Value;
			items.RemoveFirst();
			return item;
		}
	}
}
