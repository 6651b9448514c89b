using Events;

public class EnergyCheckEvent : GameEvent
{
	public bool hasEnergy;
	public int exceptId;

	public EnergyCheckEvent(bool _hasEnergy, int _exceptId)
	{
		this.hasEnergy = _hasEnergy;
		this.exceptId = _exceptId;
	}
}
