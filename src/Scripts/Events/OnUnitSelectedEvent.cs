/*
 * Carries an int id and two flags, showCard and locked; locked is false unless passed.
 */
using Events;

public class OnUnitSelectedEvent : GameEvent
{
	public int id;
	public bool showCard;
	public bool locked;

	public OnUnitSelectedEvent(int _id, bool _showCard, bool _locked = false)
	{
		this.id = _id;
		this.showCard = _showCard;
		this.locked = _locked;
	}
}
