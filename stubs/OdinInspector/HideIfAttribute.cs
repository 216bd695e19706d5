// Stands in for Odin Inspector's [HideIf] (Sirenix.OdinInspector): an editor mark that the
// inspector hides a field while the condition holds. It changes nothing at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition)
        {
        }
    }
}
