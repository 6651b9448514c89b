/*
 * Carries an int id and a float speed, both set by the constructor.
 */
using Events;

public class SlowdownEvent : GameEvent
{
	public int id;
	public float speed;

	public SlowdownEvent(int _id, float _speed)
	{
		this.id = _id;
		this.speed = _speed;
	}
}
