using UnityEngine;

/// <summary>
/// Inspector attribute that puts a context-menu entry on a field: the entry's label and the name of
/// the method of the owning object that it runs. Only the editor reads it.
/// </summary>
public class CustomContextMenuAttribute : PropertyAttribute
{
	public readonly string menuItem;
	public readonly string methodName;

	public CustomContextMenuAttribute(string menuItem, string methodName)
	{
		this.menuItem = menuItem;
		this.methodName = methodName;
	}
}
