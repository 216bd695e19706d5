// Stand-in for 2D Toolkit (tk2d): the toolkit's settings, here the platform (atlas scale, e.g.
// "2x") that sprite collections would load for.
public static class tk2dSystem
{
	public static string CurrentPlatform { get; set; }
}
