// Stand-in for Unity's canvas and layout components (engine not rebuilt): Canvas, CanvasGroup, CanvasScaler, ContentSizeFitter hold their values; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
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
