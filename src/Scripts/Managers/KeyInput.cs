/*
 * Copies a hotkey's two key codes once, at construction, and tests them against Unity's Input each
 * time a Check method is called. Equal codes mean a single key; different codes mean the first
 * must be held while the second acts.
 */
using UnityEngine;

// A hotkey by its id in the options' hotkey table: one key, or a held key plus a second key.
public class KeyInput
{
	public KeyCode[] keys = new KeyCode[2];

	/// <summary>
	/// The given codes are only fallbacks: an entry under _id in OptionsManager's hotkey table
	/// replaces both, and later table changes do not reach this object.
	/// </summary>
	public KeyInput(string _id, KeyCode _firstKeycode = KeyCode.None, KeyCode _secondKeycode = KeyCode.None)
	{
		OptionsManager.Hotkeys _hotkeys;
		if (OptionsManager.Instance.hotkeysDict.TryGetValue(_id, out _hotkeys))
		{
			_firstKeycode = _hotkeys.firstKeycode;
			_secondKeycode = _hotkeys.secondKeycode;
		}
		keys[0] = _firstKeycode;
		keys[1] = _secondKeycode;
	}

	private bool IsCombination
	{
		// OptionsManager stores a single key as the same code twice, so equal codes, or a second
		// code of None, make a plain one-key hotkey.
		get { return keys[1] != KeyCode.None && keys[1] != keys[0]; }
	}

	public bool Check()
	{
		// A removed hotkey holds None twice, so keys[0] is None and this returns false.
		return keys[0] != KeyCode.None && Input.GetKey(keys[0]) && (!IsCombination || Input.GetKey(keys[1]));
	}

	public bool CheckKeyDown()
	{
		// For LeftShift then Alpha5, true only on the frame Alpha5 goes down while LeftShift is
		// held.
		return IsCombination ? Input.GetKey(keys[0]) && Input.GetKeyDown(keys[1]) : keys[0] != KeyCode.None && Input.GetKeyDown(keys[0]);
	}

	public bool CheckKeyUp()
	{
		// Also accepts the held key being released on the same frame as the second key, so letting
		// go of both at once still counts.
		return IsCombination ? (Input.GetKey(keys[0]) || Input.GetKeyUp(keys[0])) && Input.GetKeyUp(keys[1]) : keys[0] != KeyCode.None && Input.GetKeyUp(keys[0]);
	}
}
