// Stand-in for Unity's UnityEngine.UI.Mask: clips its children on screen; here only a component that
// can be turned on and off.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Mask : UIBehaviour
	{
	}
}
