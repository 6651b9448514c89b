/*
 * Carries no data; LevelManager sets its buildingsOK flag to false when it arrives.
 */
using Events;

public class OnBuildingsNotOK : GameEvent
{
}
