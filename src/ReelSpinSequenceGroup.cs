/*
 * Component holding private lists of spin sequences and condition blocks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReelSpinSequenceGroup : MonoBehaviour
{
    private List<ReelSpinSequence> _sequences;
    private List<ReelSpinConditionBlock> _conditions;
}
