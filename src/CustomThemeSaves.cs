/*
 * Keeps one save object per theme as a JSON string in the persisted data's customThemeSaves
 * dictionary, keyed by the theme config id. Init makes a blank save and waits for the data load,
 * which swaps in the stored copy when there is one. Flush writes the current save back.
 */
using System.Collections.Generic;

public class CustomThemeSaves<TSavesData> : CustomMechanics where TSavesData : new()
{
    private PersistedData _pd;

    public TSavesData _save { get; private set; }
    
    protected override void Init()
    {
        // For a value type the default is non-null and is used; for a reference type a new
        // instance is built.
        _save = default(TSavesData) != null ? default(TSavesData) : new TSavesData();
        DataPersister.instance.AddOnDataLoadedCallback(OnPersistedDataLoaded);
    }

    public override void Unload()
    {
        DataPersister.instance.RemoveOnDataLoadedCallback(OnPersistedDataLoaded);
    }

    private void OnPersistedDataLoaded(PersistedData persistedData)
    {
        _pd = persistedData;
        if (_pd.customThemeSaves == null)
        {
            _pd.customThemeSaves = new Dictionary<string, string>();
        }

        var themeId = _model._themeConfig._id;
        
        // With no stored entry, _save keeps its value from Init or an earlier load.
        if (_pd.customThemeSaves.ContainsKey(themeId))
        {
            var dataString = _pd.customThemeSaves[themeId];
            _save = HelperMethods.ParseJson<TSavesData>(dataString);
        }

        if (_save == null)
        {
            _save = default(TSavesData) != null ? default(TSavesData) : new TSavesData();
        }
    }

    public void Flush()
    {
        // OnPersistedDataLoaded must have run first, since only it sets _pd.
        var themeId = _model._themeConfig._id;
        
        if (_pd.customThemeSaves.ContainsKey(themeId))
        {
            _pd.customThemeSaves[themeId] = HelperMethods.WriteJson(_save);
        }
        else
        {
            _pd.customThemeSaves.Add(themeId, HelperMethods.WriteJson(_save));
        }
    }
}
