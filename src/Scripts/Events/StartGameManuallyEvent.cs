/*
 * Carries no data; raising it just calls listeners registered for this exact type.
 */
using Events;

public class StartGameManuallyEvent : GameEvent
{
}
