// Stand-in for I2 Localization's bundled SimpleJSON (I2.Loc.SimpleJSON): src/ only names the namespace in using lines, so it holds no members.
namespace I2.Loc.SimpleJSON
{
	internal static class JSON { }
}
