// Stand-in for the Unity UI Extensions package (ColorPicker, ReorderableList) and the imColorPicker asset: plain holders of what the game reads.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions.ColorPicker
{
	[System.Serializable] public class ColorChangedEvent : UnityEvent<Color> { }

	public class ColorPickerControl : MonoBehaviour
	{
		public ColorChangedEvent onValueChanged = new ColorChangedEvent();
		Color current = Color.white;
		// Setting the picked color tells the listeners, as a pick in the picker would.
		public Color CurrentColor
		{
			get { return this.current; }
			set { if (this.current == value) return; this.current = value; this.onValueChanged.Invoke(value); }
		}
	}
}

namespace UnityEngine.UI.Extensions.ReorderableList
{
	public struct ReorderableListEventStruct
	{
		public int FromIndex, ToIndex;
	}
}

namespace imColorPicker
{
	public class IMColorPicker { }
}
