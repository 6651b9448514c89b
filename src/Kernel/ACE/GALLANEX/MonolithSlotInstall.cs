/*
 * Gates one install button for a slot. The three Install methods forward to the shared
 * MonolithSlotPointerEvents only while the button is Active. UpdateState picks the button's state
 * from the number of monoliths left and what the slot already holds.
 */
using UnityEngine;

public class MonolithSlotInstall : MonoBehaviour {

	public MonolithSlotPointerEvents monolithSlot;

	public MonolithSlotPointerEvents.InstalledMonolith type;

	public UIButton button;

	public void InstallLeft(){
		if( button.buttonState == UIButton.ButtonStates.Active )
		monolithSlot.InstallLeft();
	}

	public void InstallRight(){
		if( button.buttonState == UIButton.ButtonStates.Active )
		monolithSlot.InstallRight();
	}

	public void InstallBoth(){
		if( button.buttonState == UIButton.ButtonStates.Active )
		monolithSlot.InstallBoth();
	}

	public void UpdateState(int _monolithLeft){
		if( _monolithLeft <= 0 ){
			button.SetDeactive();
			return;
		}

		// Installing both needs at least two monoliths, so with 1 left a both button is
		// deactivated while left and right buttons can stay usable.
		if( _monolithLeft < 2 && type == MonolithSlotPointerEvents.InstalledMonolith.both ){
			button.SetDeactive();
			return;
		}

		if( monolithSlot.installedMonolith == type || monolithSlot.installedMonolith == MonolithSlotPointerEvents.InstalledMonolith.both ){
			button.SetLocked();
			return;
		}

		// A both button is locked as soon as either side holds a monolith.
		if( type == MonolithSlotPointerEvents.InstalledMonolith.both ){
			if( monolithSlot.installedMonolith == MonolithSlotPointerEvents.InstalledMonolith.left || monolithSlot.installedMonolith == MonolithSlotPointerEvents.InstalledMonolith.right){
				button.SetLocked();
				return;
			}
			
		}

		button.SetActive();
	}

}
