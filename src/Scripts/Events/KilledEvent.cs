/*
 * Carries an int spawnIndex and a string id, both set by the constructor.
 */
using Events;

public class KilledEvent : GameEvent
{
	public int spawnIndex;
	public string id;

	public KilledEvent(int _spawnIndex, string _id)
	{
		this.spawnIndex = _spawnIndex;
		this.id = _id;
	}
}
