// The units database: enemies and crew.
public class DBUnits : DBSystem
{
}
