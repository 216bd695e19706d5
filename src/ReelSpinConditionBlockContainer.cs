/*
 * Collects condition blocks recursively. The blocks from each nested container come first, in
 * array order, followed by this container's own blocks.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReelSpinConditionBlockContainer : MonoBehaviour
{
    public ReelSpinConditionBlock[] _conditionBlocks;

    public ReelSpinConditionBlockContainer[] _additionalContainers;

    public ReelSpinConditionBlock[] GetAllBlocks()
    {
        List<ReelSpinConditionBlock> allBlocks = new List<ReelSpinConditionBlock>();

        // Both _additionalContainers and _conditionBlocks must be non-null here.
        for (int i = 0; i < _additionalContainers.Length; i++)
        {
            allBlocks.AddRange(_additionalContainers[i].GetAllBlocks());
        }

        allBlocks.AddRange(_conditionBlocks);

        return allBlocks.ToArray();
    }
}
