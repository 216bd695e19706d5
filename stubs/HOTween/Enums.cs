// Stand-in for HOTween (Holoville.HOTween): the enums the game uses.
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInSine, EaseInOutSine,
		EaseInQuad, EaseOutQuad, EaseInOutQuad,
		EaseOutCubic, EaseInOutCubic,
		EaseOutQuart,
		EaseInQuint, EaseOutQuint,
		EaseOutCirc,
		EaseInBack, EaseOutBack,
		EaseOutBounce
	}

	public enum LoopType { Restart, Yoyo, Incremental }

	public enum UpdateType { Update }

	public enum PathType { Linear, Curved }
}
