// Stand-in for Unity's UnityEngine.AI namespace (engine not rebuilt): the game imports it and calls nothing in it.
namespace UnityEngine.AI
{
	public static class NavMesh { }
}
