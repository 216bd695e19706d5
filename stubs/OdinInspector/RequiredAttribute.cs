// Stands in for Odin Inspector's [Required] (Sirenix.OdinInspector): an editor mark that a field
// must be set in the inspector. It changes nothing at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class RequiredAttribute : Attribute
    {
    }
}
