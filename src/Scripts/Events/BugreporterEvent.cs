using Events;

public class BugreporterEvent : GameEvent
{
	public bool enabled;

	public BugreporterEvent(bool _enabled)
	{
		this.enabled = _enabled;
	}
}
