// Index of a crew category in a RankingSystem's rankingData.
public static class CrewCategory
{
	public const int JUNIORS = 0;
}
