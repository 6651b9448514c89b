// The perk effect values (meteorites of DUCKANDCOVER).
public class DBPerks : DBSystem
{
}
