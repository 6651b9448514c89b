/*
 * Carries no data; LevelManager.RestartGame raises it just before loading the level loading scene.
 */
using Events;

public class OnGameRestartEvent : GameEvent
{
}
