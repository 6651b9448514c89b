/*
 * Swaps the hardware cursor between four textures set in the inspector, each through
 * Cursor.SetCursor with the same hotspot, and hands out one shared instance through Instance.
 */
using UnityEngine;

// Sets the mouse cursor for the current action (normal, pan, rotate, sell barricades).
public class CursorManager : MonoBehaviour
{
	public Texture2D cursorNormal;
	public Texture2D cursorPan;
	public Texture2D cursorRotate;
	public Texture2D cursorSellBarricades;
	/// <summary>
	/// Shared by all four SetCursor calls, so every texture needs its hot point at the same pixel
	/// offset from its top-left corner.
	/// </summary>
	public Vector2 hotspot;
	public bool actionBlocked;

	private static CursorManager instance;

	/// <summary>
	/// The first use searches the loaded scenes, and only when none is found does it create a bare
	/// CursorManager whose textures are unassigned; Cursor.SetCursor with a null texture falls back
	/// to the system cursor.
	/// </summary>
	public static CursorManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<CursorManager>();
				if (instance == null)
				{
					instance = new GameObject("CursorManager").AddComponent<CursorManager>();
				}
			}
			return instance;
		}
	}

	public void SetCursorNormal()
	{
		Cursor.SetCursor(cursorNormal, hotspot, CursorMode.Auto);
	}

	public void SetCursorPan()
	{
		Cursor.SetCursor(cursorPan, hotspot, CursorMode.Auto);
	}

	public void SetCursorRotate()
	{
		Cursor.SetCursor(cursorRotate, hotspot, CursorMode.Auto);
	}

	public void SetCursorSellBarricades()
	{
		Cursor.SetCursor(cursorSellBarricades, hotspot, CursorMode.Auto);
	}
}
