// Root and child keys of the DBStatistics database.
public static class DBUtilitySOStats
{
	public const string STATS_GLOBAL = "Global";
	public const string GLOBAL_DEADCREW = "_DeadCrew";
}
