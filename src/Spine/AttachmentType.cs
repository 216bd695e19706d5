/*
 * Spine attachment kinds, numbered 0 to 3 in declared order.
 */
namespace Spine {

	public enum AttachmentType {
		region, boundingbox, mesh, skinnedmesh
	}
}
