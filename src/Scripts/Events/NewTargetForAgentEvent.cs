/*
 * Carries an AgentBehaviour.AgentCrowd.TargetInformation value and an int id, both set by the
 * constructor.
 */
using Events;

public class NewTargetForAgentEvent : GameEvent
{
	public AgentBehaviour.AgentCrowd.TargetInformation info;
	public int id;

	public NewTargetForAgentEvent(AgentBehaviour.AgentCrowd.TargetInformation _info, int _id)
	{
		this.info = _info;
		this.id = _id;
	}
}
