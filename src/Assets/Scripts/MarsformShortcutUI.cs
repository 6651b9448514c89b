/*
 * Invokes keyEvent when the configured key is released and, if a toggle is assigned, sets that
 * toggle on. The check is in LateUpdate, so it runs after every Update of the frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


//用來綁定快捷鍵的 component
public class MarsformShortcutUI : MonoBehaviour
{
	 public UnityEvent keyEvent;
	 public KeyCode keycode;
	 public Toggle toggle;
	 
	 private void LateUpdate()
	 {
		if (Input.GetKeyUp(keycode))
		{
			keyEvent.Invoke();

			if (toggle != null)
			{
				toggle.SetValue(true);
			}
		}	
	 }
}
