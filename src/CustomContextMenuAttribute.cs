using UnityEngine;

/// <summary>
/// Inspector attribute that puts a context-menu entry on a field: the entry's label and the name of
/// the method of the owning object that it runs. Only the editor reads it, so nothing is kept at run time.
/// </summary>
public class CustomContextMenuAttribute : PropertyAttribute
{
	public CustomContextMenuAttribute(string menuItem, string methodName)
	{
	}
}
