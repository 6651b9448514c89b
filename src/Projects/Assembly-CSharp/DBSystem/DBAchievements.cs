// The achievements: unlock value and sorting.
public class DBAchievements : DBSystem
{
}
