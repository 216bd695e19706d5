/*
 * Switches between tab pages. Selecting an index shows that tab's root with its active button
 * sprite and hides every other tab; Awake opens _defaultTab.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GenericTabManager : MonoBehaviour
{
    public Tab[] _tabs;
    public int _defaultTab;

    [Serializable]
    public class Tab
    {
        public Image _buttonImage;
        public Sprite _active;
        public Sprite _inactive;
        public GameObject _tabRoot;

        public void SetActive(bool active)
        {
            _buttonImage.sprite = active ? _active : _inactive;
            _tabRoot.SetActive(active);
        }
    }

    private void Awake()
    {
        SelectTab(_defaultTab);
    }

    /// <summary>
    /// An index outside the array leaves all tabs hidden.
    /// </summary>
    public void SelectTab(int index)
    {
        for ( int i=0; i<_tabs.Length; i++)
        {
            _tabs[i].SetActive(i == index);
        }
    }
    
}
