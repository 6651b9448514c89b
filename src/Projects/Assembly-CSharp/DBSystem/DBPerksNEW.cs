// The perks the player chooses: unlock level, unlocked and active flags, effect values.
public class DBPerksNEW : DBSystem
{
}
