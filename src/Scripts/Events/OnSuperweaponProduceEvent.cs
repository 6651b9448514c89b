using Events;

public class OnSuperweaponProduceEvent : GameEvent
{
	public string id;

	public OnSuperweaponProduceEvent(string _id)
	{
		this.id = _id;
	}
}
