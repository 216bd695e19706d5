/*
 * Serializable override wrapper that lets a List of ints replace a base list.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class ListIntOvr : OverrideField< List<int> >
{
    public ListIntOvr() : base() { }
    public ListIntOvr(List<int> val) : base(val) { }
}
