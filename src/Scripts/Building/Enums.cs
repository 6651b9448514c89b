// Stats of the game's database rows named by enum rather than by key.
public static class Enums
{
	public enum BasicStat { HEALTH }

	// The database key of a stat: HEALTH -> "_Health".
	public static string Key(BasicStat _stat)
	{
		string _name = _stat.ToString();
		return "_" + _name.Substring(0, 1) + _name.Substring(1).ToLower();
	}
}
