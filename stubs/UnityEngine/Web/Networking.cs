// Stand-in for Unity's UnityEngine.Networking namespace (engine not rebuilt): the game imports it and calls nothing in it.
namespace UnityEngine.Networking
{
	public class UnityWebRequest { }
}
