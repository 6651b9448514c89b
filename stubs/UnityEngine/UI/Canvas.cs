// Stand-in for Unity's canvas and layout components (engine not rebuilt): Canvas, CanvasGroup, CanvasScaler, ContentSizeFitter hold their values; no layout is computed.
// The input module reads the canvases' sortingOrder and the groups' blocksRaycasts for raycast blocking (EventSystems.cs).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		// The groups made (destroyed ones are dropped when met): the input module looks for panels that block raycasts among them.
		internal static readonly List<CanvasGroup> all = new List<CanvasGroup>();
		static CanvasGroup() { Engine.OnReset += all.Clear; }
		public CanvasGroup() { all.Add(this); }
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}

	// No layout is computed: fitting and rebuilding are no-ops.
	public class ContentSizeFitter : UIBehaviour
	{
		public void SetLayoutHorizontal() { }
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
