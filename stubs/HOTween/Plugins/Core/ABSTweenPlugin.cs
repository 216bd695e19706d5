// Stand-in for HOTween (Holoville.HOTween.Plugins.Core): a plugin that works out a property's
// values itself, given to TweenParms.Prop in place of an end value.
namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		// The plugin's own ease, in place of the tween's, when set.
		internal EaseType? easeType;

		/// <summary>Reads the start from the property's current value.</summary>
		internal abstract void Startup(object startValue);

		/// <summary>The value at an eased fraction.</summary>
		internal abstract object Evaluate(float fraction);
	}
}
