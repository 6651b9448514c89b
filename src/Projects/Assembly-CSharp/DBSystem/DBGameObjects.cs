// The game-object database: per id the prefab, its damaged variant and its thumbnail, set up with the scene.
public class DBGameObjects : DBSystem
{
	public override bool gameObjectDatabase { get { return true; } }
}
