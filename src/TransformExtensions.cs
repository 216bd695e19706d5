/*
 * Builds a transform's name path from the root down, by walking parent links upward and then
 * reversing the list: a child "B" under root "A" gives "A / B".
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class TransformExtensions
{
    public static string GetFullHierarchyPath(this Transform transform)
    {
        List<string> pathItems = new List<string>();
        Transform currentTransform = transform;
        while (currentTransform != null)
        {
            pathItems.Add(currentTransform.gameObject.name);
            currentTransform = currentTransform.parent;
        }

        pathItems.Reverse();
        return string.Join(" / ", pathItems.ToArray());
    }
}
