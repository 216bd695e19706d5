// Stand-in for HOTween (Holoville.HOTween): what a callback with parameters is handed.
namespace Holoville.HOTween
{
	public class TweenEvent
	{
		public readonly object[] parms;

		internal TweenEvent(object[] parms)
		{
			this.parms = parms;
		}
	}
}
