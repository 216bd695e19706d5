// Stands in for Zenject's [Inject] (Zenject): it marks what a Zenject container would fill in. No
// container runs here; the game builds the marked objects itself (Brain makes VipManagerModel).
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
    }
}
