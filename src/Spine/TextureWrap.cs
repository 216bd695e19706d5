/*
 * Texture wrap modes, where MirroredRepeat is 0, ClampToEdge is 1 and Repeat is 2.
 */
namespace Spine {

	public enum TextureWrap {
		MirroredRepeat, ClampToEdge, Repeat
	}

}
