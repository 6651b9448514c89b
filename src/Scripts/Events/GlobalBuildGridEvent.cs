/*
 * Carries one bool, showGrid, set by the constructor for listeners of this type.
 */
using Events;

public class GlobalBuildGridEvent : GameEvent
{
	public bool showGrid;

	public GlobalBuildGridEvent(bool _showGrid)
	{
		this.showGrid = _showGrid;
	}
}
