using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A theme's UI plugins (win area, lights…): each prefab is instantiated when the theme's UI object
/// wakes and kept in _instances, where the theme's views look them up; a plugin set to auto-plug
/// attaches itself to its slot. The instances go with the theme's UI object.
/// </summary>
public class CustomUIPlugins : CustomMechanicsView
{
    public UIPlugin[] _plugins = new UIPlugin[0];

    public List<UIPlugin> _instances = new List<UIPlugin>();

    protected override void Init()
    {
        foreach (UIPlugin plugin in _plugins)
        {
            if (plugin != null)
            {
                _instances.Add(Instantiate(plugin));
            }
        }
    }

    protected override void Unload()
    {
        foreach (UIPlugin instance in _instances)
        {
            if (instance != null)
            {
                Destroy(instance.gameObject);
            }
        }
        _instances.Clear();
    }
}
