/*
 * Carries an int instanceID and a string id, both set by the constructor.
 */
using Events;

public class OnBuildComplete : GameEvent
{
	public int instanceID;
	public string id;

	public OnBuildComplete(int _instanceID, string _id)
	{
		this.instanceID = _instanceID;
		this.id = _id;
	}
}
