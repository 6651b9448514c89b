/*
 * Carries no data; OptionsManager.ResetToDefault raises it after the defaults are applied and
 * saved.
 */
using Events;

public class UpdateOptionsEvent : GameEvent
{
}
