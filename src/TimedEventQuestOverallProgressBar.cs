using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spreads one numbered node per mission after the first along the bar, reusing nodes from earlier
/// calls and destroying extras.
/// </summary>
public class TimedEventQuestOverallProgressBar : MonoBehaviour {
    public ProgressBarControl _progressBar;
    public RectTransform _t;
    public Transform _nodeRoot;
    public TimedEventQuestProgressBarNode _firstNode;
    List<TimedEventQuestProgressBarNode> _instantiatedNodes;

    public void Init(int currentMission, int totalMissions) {
        // Width of one mission slot; e.g. a 600-wide bar with 4 missions gives 150 between nodes.
        float w = _t.rect.width / totalMissions;
        // Create nodes if not enough, delete nodes if too many
        if( _instantiatedNodes == null ) _instantiatedNodes = new List<TimedEventQuestProgressBarNode>();
        else {
            int nodes = _instantiatedNodes.Count;
            // One node is hidden in inspector, since last mission has no node already to the right
            int desiredNodes = totalMissions - 1;
            int difference = nodes - desiredNodes;
            if( difference > 0 ) {
                for( int i = _instantiatedNodes.Count - 1; i > (desiredNodes - 1); i-- ) {
                    Destroy(_instantiatedNodes[i].gameObject);
                }
                // Keeps the list in step with the destroyed objects so later indexes never reach a
                // destroyed node.
                _instantiatedNodes = _instantiatedNodes.GetRange(0, desiredNodes);
            }
        }
        // There are potentially some nodes already instantiated, so check collection count before instantiating
        for( int i = 0; i < totalMissions - 1; i++ ) {
            TimedEventQuestProgressBarNode node;
            if( i >= _instantiatedNodes.Count ) {
                Transform t = FCUtils.InstantiateAsChild(_firstNode._t, _nodeRoot, true);
                node = t.GetComponent<TimedEventQuestProgressBarNode>();
                _instantiatedNodes.Add(node);
            } else {
                node = _instantiatedNodes[i];
            }
            // Node i sits i+1 slots right of the first node, keeping its own y and z.
            node._t.position = new Vector3(_firstNode._t.position.x + (w * (i + 1)), node._t.position.y, node._t.position.z);
            // Labels start at 2 because the first node already stands for mission 1.
            node._missionText.text = (i + 2).ToString();
        }
        _progressBar.SetValue(0f, false, 0f);
    }
}
