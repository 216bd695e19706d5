/*
 * Inspector data for one peg stage: physics material, collection rules, point values, hit punch,
 * bounce override and hits per view stage. Configs can nest. GetConifgs flattens them depth-first
 * into the ordered list that SuperMonkeyBonusPeg walks, one config per completed hit pattern.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SuperMonkeyBonusPegConfig : MonoBehaviour
{
    public PhysicsMaterial2D _physicsMaterial;
    public bool _simple;
    public int[] _numHits;
    public bool _collectable;
    /// <summary>
    /// -1 is read by CanCollect as no limit.
    /// </summary>
    public int _maxCollectPerPlayer = -1;
    public bool _despawnPlayer;
    public bool _individualToAll;
    public bool _individualToAllAlive;
    public float _onHitTeamPoints;
    public float _onHitIndiviualPoints;
    public float _onDestroyTeamPoints;
    public float _onDestroyIndividualPoints;

    public float _hitExpandTime = 0.15f;
    public Vector2 _hitExpandMod;

    public bool _overrideCollision;
    public float _collisionNormalBase;
    public Vector2 _collisionNormalRandomRange;

    [SerializeField]
    private SuperMonkeyBonusPegConfig[] _nestedPegConfigs;

    public int _totalHits
    {
        // Sum of all stages; e.g. {2, 3} gives 5.
        get { return _numHits.Sum(); }
    }

    public SuperMonkeyBonusPegConfig[] GetConifgs()
    {
        if(_nestedPegConfigs != null && _nestedPegConfigs.Length > 0)
        {
            List<SuperMonkeyBonusPegConfig> pattern = new List<SuperMonkeyBonusPegConfig>();
            for (int i = 0; i < _nestedPegConfigs.Length; i++)
            {
                // Depth-first, leaves only: if A nests [B, C] and B nests [D, E], A yields D, E,
                // C, and a config with children never returns itself.
                pattern.AddRange(_nestedPegConfigs[i].GetConifgs());
            }
            return pattern.ToArray();
        }
        //Return self config
        else
        {
            return new SuperMonkeyBonusPegConfig[] { this };
        }
    }
}
