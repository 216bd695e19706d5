// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUIUtility) that debug screens call from
// OnGUI: nothing is drawn and no on-screen button is ever pressed; the copy buffer keeps its text.
namespace UnityEngine
{
	public static class GUI
	{
		public static bool Button(Rect position, string text)
		{
			return false;
		}
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}
}
