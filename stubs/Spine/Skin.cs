// Stand-in for the Spine runtime (Spine): a named set of attachments (the stand-in keeps none).
namespace Spine {

	public class Skin {
		public string name;

		public Skin (string name) {
			this.name = name;
		}
	}
}
