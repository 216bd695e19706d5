// Stand-in for Unity's UnityEngine.UI.Text: a UI label; its text and colour are kept.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}
}
