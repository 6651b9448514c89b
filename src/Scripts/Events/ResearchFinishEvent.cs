/*
 * Carries one string researchedID, set by the constructor, for listeners of this type.
 */
using Events;

public class ResearchFinishEvent : GameEvent
{
	public string researchedID;

	public ResearchFinishEvent(string _researchedID)
	{
		this.researchedID = _researchedID;
	}
}
