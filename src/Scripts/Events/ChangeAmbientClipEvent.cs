/*
 * Carries one clip type, wind or room, taken from the constructor argument.
 */
using Events;

public class ChangeAmbientClipEvent : GameEvent
{
	public enum Type { wind, room }

	public Type clipType;

	public ChangeAmbientClipEvent(Type _clipType)
	{
		this.clipType = _clipType;
	}
}
