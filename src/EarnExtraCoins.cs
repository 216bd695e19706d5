/*
 * Full-screen window that spawns one child dialog per prefab, stacked 250 units apart, and keeps
 * their buttons disabled until the show transition ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class EarnExtraCoins : FullScreenWindow
{  
  public ChildDialog[] _childPrefabs;
  public Transform _childParent;

  private List<ChildDialog> _children = new List<ChildDialog>();

  public override void Awake()
  {
    base.Awake();

    for (int i = 0; i < _childPrefabs.Length; i++)
    {
      ChildDialog prefab = _childPrefabs[i];
      ChildDialog newChild = Instantiate(prefab);

      _children.Add(newChild);

      newChild._parent = this;

      newChild.transform.parent = _childParent;
      // The i-th child sits at y = i * 250, so the third child is at 500.
      newChild.transform.localPosition = new Vector3(0, i * 250f, 0);

      newChild.SetButtonStatus(false);
    }
  }

  public override void Start()
  {
    base.Start();

    DoneLoading();
  }

  protected override void AfterShow()
  {
    base.AfterShow();

    foreach (var child in _children)
    {
      child.SetButtonStatus(true);
    }
  }
}
