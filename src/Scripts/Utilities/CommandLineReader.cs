using System;

// The switches the game was started with: "-devmode" turns on the developer tools.
public static class CommandLineReader
{
	public static bool DevMode = Array.Exists(Environment.GetCommandLineArgs(), a => string.Equals(a, "-devmode", StringComparison.OrdinalIgnoreCase));
}
