/*
 * Carries the current wave and the maximum wave count, both set by the constructor.
 */
using Events;

public class SetWaveCountEvent : GameEvent
{
	public int currentWave;
	public int maxWaves;

	public SetWaveCountEvent(int _currentWave, int _maxWaves)
	{
		this.currentWave = _currentWave;
		this.maxWaves = _maxWaves;
	}
}
