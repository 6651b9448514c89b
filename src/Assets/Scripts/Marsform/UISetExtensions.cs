using UnityEngine.UI;

// Shows a value on a UI control without sending its change event (the editor applies the value itself).
public static class UISetExtensions
{
	/// <summary>
	/// Both overloads share one name, so callers write the same call for either control.
	/// </summary>
	public static void SetValue(this Toggle toggle, bool value)
	{
		toggle.SetIsOnWithoutNotify(value);
	}

	public static void SetValue(this Slider slider, float value)
	{
		slider.SetValueWithoutNotify(value);
	}
}
