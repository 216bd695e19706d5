// Stands in for Odin Inspector's [ReadOnly] (Sirenix.OdinInspector): an editor mark that the
// inspector shows a field without letting it be edited. It changes nothing at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class ReadOnlyAttribute : Attribute
    {
    }
}
