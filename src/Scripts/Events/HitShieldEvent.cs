/*
 * Carries an int id and a float shieldHealth, both set by the constructor.
 */
using Events;

public class HitShieldEvent : GameEvent
{
	public int id;
	public float shieldHealth;

	public HitShieldEvent(int _id, float _shieldHealth)
	{
		this.id = _id;
		this.shieldHealth = _shieldHealth;
	}
}
