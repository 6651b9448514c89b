/*
 * A GameEvent with one flag, enabled, set after construction; it has no constructor.
 */
using Events;

public class BugreporterEvent : GameEvent
{
	public bool enabled;
}
