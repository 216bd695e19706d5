/*
 * Switches a mesh between its own materials and a dimmed copy, depending on whether a linked prize
 * is active. Active prizes show the dimmed set and inactive ones the originals. Dimmed copies are
 * shared through a static cache keyed by source material, which PinballEnvironment destroys and
 * empties on teardown.
 */
using System.Collections.Generic;
using UnityEngine;

public class PinballLight : MonoBehaviour
{
    [SerializeField] private PinballPrize _prizeModel;
    [SerializeField] private int _materialIndex;
    private MeshRenderer _mr;

    private Material[] _onMaterials;
    private Material[] _offMaterials;
    
    /// <summary>
    /// Static, so every light with the same source material shares one dimmed copy until
    /// ClearMaterialCache runs.
    /// </summary>
    private static Dictionary<Material, Material> _cache = new Dictionary<Material, Material>();

    public static void ClearMaterialCache()
    {
        foreach(var c in _cache)
        {
            Destroy(c.Value);
        }

        _cache.Clear();
    }

    private void Awake()
    {
        _mr = GetComponent<MeshRenderer>();
        _onMaterials = _mr.sharedMaterials;
        // sharedMaterials returns a new array on each read, so changing _offMaterials leaves
        // _onMaterials intact.
        _offMaterials = _mr.sharedMaterials;

        // An out-of-range _materialIndex takes the first material as the source for the dimmed copy
        // used on every slot below.
        var offMaterial = CreateOrGetFromCache(_onMaterials[_materialIndex >= 0 && _materialIndex < _onMaterials.Length ? _materialIndex : 0]);
        if(offMaterial.HasProperty("_EmissiveTint"))
        {
            // Sets the emissive tint to 30% grey on the shared copy, which dims every light built
            // from that source.
            offMaterial.SetColor("_EmissiveTint", new Color(0.3f, 0.3f, 0.3f));
        }
        if(_materialIndex >= 0 && _materialIndex < _offMaterials.Length)
        {
            _offMaterials[_materialIndex] = offMaterial;
        }
        else
        {
            for(int i = 0; i < _offMaterials.Length; i++)
            {
                _offMaterials[i] = offMaterial;
            }
        }
    }

    private void Update()
    {
        if(_prizeModel != null && _mr != null)
        {
            var mats = !_prizeModel._active ? _onMaterials : _offMaterials;
            // Applied every frame, whether or not the prize state changed.
            _mr.materials = mats;
        }
    }


    private Material CreateOrGetFromCache(Material prototype)
    {
        if(_cache.ContainsKey(prototype))
        {
            return _cache[prototype];
        }

        var material = new Material(prototype);
        material.name = prototype.name + "off";
        _cache[prototype] = material;
        return material;
    }
}
