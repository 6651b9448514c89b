/*
 * A GameEvent carrying the crew member that analyzes a monolith.
 */
using Events;

public class AnalyzeMonolithEvent : GameEvent
{
	public CrewMemberFSM crew;

	public AnalyzeMonolithEvent(CrewMemberFSM _crew)
	{
		this.crew = _crew;
	}
}
