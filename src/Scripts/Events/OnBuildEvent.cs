/*
 * Carries an int id and a string idString, both set by the constructor.
 */
using Events;

public class OnBuildEvent : GameEvent
{
	public int id;
	public string idString;

	public OnBuildEvent(int _id, string _idString)
	{
		this.id = _id;
		this.idString = _idString;
	}
}
