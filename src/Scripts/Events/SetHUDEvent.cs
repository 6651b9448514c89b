using Events;

public class SetHUDEvent : GameEvent
{
	public bool showHealthbar;
	public bool showCrew;
	public bool showEnergy;
	public bool showMass;

	public SetHUDEvent(bool _showHealthbar, bool _showCrew, bool _showEnergy, bool _showMass)
	{
		this.showHealthbar = _showHealthbar;
		this.showCrew = _showCrew;
		this.showEnergy = _showEnergy;
		this.showMass = _showMass;
	}
}
