/*
 * Carries current and original health; LevelManager turns the pair into an integer percentage.
 */
using Events;

public class OnLanderSetHealth : GameEvent
{
	public int currentHealth;
	public int originalHealth;

	public OnLanderSetHealth(int _currentHealth, int _originalHealth)
	{
		this.currentHealth = _currentHealth;
		this.originalHealth = _originalHealth;
	}
}
