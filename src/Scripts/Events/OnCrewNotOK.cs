/*
 * Carries no data; LevelManager sets its crewOK flag to false when it arrives.
 */
using Events;

public class OnCrewNotOK : GameEvent
{
}
