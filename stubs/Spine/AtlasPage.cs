// Stand-in for the Spine runtime (Spine): one texture page of an atlas, as a texture loader
// receives it.
namespace Spine {

	public class AtlasPage {
	}
}
