// Stand-in for DOTween (DG.Tweening.Plugins.Options): the option types that name a tweener's kind.
namespace DG.Tweening.Plugins.Options
{
	public struct FloatOptions { }
	public struct NoOptions { }
	public struct VectorOptions { }
	public struct ColorOptions { }
}
