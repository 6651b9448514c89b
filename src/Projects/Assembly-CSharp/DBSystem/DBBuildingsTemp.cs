// The temporary database: one copy of its data per building, unit or monolith instance, keyed by instance id.
public class DBBuildingsTemp : DBSystem
{
	public override bool tempDatabase { get { return true; } }
}
