/*
 * Spine blend modes; normal is 0 and so is the default.
 */
namespace Spine {

	public enum BlendMode {
		normal, additive, multiply, screen
	}
}
