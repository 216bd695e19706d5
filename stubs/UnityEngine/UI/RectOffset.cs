// Stand-in for Unity's UnityEngine.RectOffset: four edge offsets, as a layout group's padding.
namespace UnityEngine
{
	[System.Serializable]
	public class RectOffset
	{
		public int top { get; set; }
	}
}
