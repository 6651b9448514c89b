/*
 * An empty GameEvent: its type alone is the message.
 */
using Events;

public class AbortDialogEvent : GameEvent
{
}
