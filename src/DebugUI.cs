/*
 * Reports memory use of loaded assets. UpdateInfo counts loaded textures, audio clips, meshes and
 * materials, sums the runtime memory of textures and audio, and writes a summary to _infoText.
 * Update repeats this every _updateInterval seconds while auto update is on. The Update*List
 * methods rebuild a list of DebugUILine rows through FillList, Fill and AddItem, and _items holds
 * the rows so Clear can destroy them. Texture2D rows open a sprite preview, and HidePreview
 * destroys that sprite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DebugUI : MonoBehaviour
{
//Inspector references
  public DebugUILine _linePrefab;
  public Transform _root;
  public TextBoxProxy _infoText;

  public GameObject _mainPanel;

  public GameObject _buttonsPanel;
  public GameObject _previewPanel;
  public TextBoxProxy _preivewPanelText;
  public Image _previewPanelImage;

//State
  private List<DebugUILine> _items = new List<DebugUILine>();

  private float _updateInterval = 2.0f;
  private bool _autoUpdate = true;

  private int _texturesSize;
  private int _audioClipsSize;

  private bool _visible;

  /// <summary>
  /// Counts down to the next refresh. It starts at zero, so the first Update refreshes at once,
  /// right after the refresh in Awake.
  /// </summary>
  private float _lastUpdateTime;

  private void Awake()
  {
    UpdateInfo();
  }

  private void Update()
  {
    if (_autoUpdate)
    {
      _lastUpdateTime -= Time.deltaTime;

      // Resetting to the full interval drops any overshoot, so refreshes come at most once per
      // frame and at least _updateInterval apart.
      if (_lastUpdateTime <= 0.0f)
      {
        _lastUpdateTime = _updateInterval;
        UpdateInfo();
      }
    }
  }

  public void UpdateInfo()
  {
    // FindObjectsOfTypeAll returns every loaded object of the type, including assets and hidden
    // objects, not just those in the scene.
    Object[] allResources       = Resources.FindObjectsOfTypeAll(typeof(Texture));
    Object[] allAudioClips       = Resources.FindObjectsOfTypeAll(typeof(AudioClip));
    Object[] allMeshes       = Resources.FindObjectsOfTypeAll(typeof(Mesh));
    Object[] allMaterials      = Resources.FindObjectsOfTypeAll(typeof(Material));

    //Find total sizes.
    _texturesSize = 0;

    for (int i = 0; i < allResources.Length; i++ )
    {
      Object obj = allResources[i];
      _texturesSize += Profiler.GetRuntimeMemorySize(obj);
    }

    _audioClipsSize = 0;

    for (int i = 0; i < allAudioClips.Length; i++)
    {
      Object obj = allAudioClips[i];
      _audioClipsSize += Profiler.GetRuntimeMemorySize(obj);
    }

    // The argument indices are not in display order: the audio line shows {1} count and {5} size,
    // the texture line {0} count and {4} size, and meshes and materials show counts only.
    string infoText = string.Format("<b>Audio</b>\n  audios: {1} / {5} \n\n<b>Graphics</b>\n  tex: {0} / {4} \n  meshes: {2}\n  materials: {3}\n",
                                  allResources.Length,
                                  allAudioClips.Length,
                                  allMeshes.Length,
                                  allMaterials.Length,
                                  GetSizeString(_texturesSize),
                                  GetSizeString(_audioClipsSize)
    );

    _infoText.text = infoText;
  }

  public void ToggleAutoUpdate(bool val)
  {
    _autoUpdate = val;
  }

  public void Close()
  {
    Destroy(this.gameObject);
  }

  public void UnloadUnused()
  {
    Resources.UnloadUnusedAssets();
    System.GC.Collect();
  }

  public void UpdateTexturesList()
  {
    Object[] allResources = Resources.FindObjectsOfTypeAll(typeof(Texture));

    _texturesSize = FillList(allResources, doSort: true);
    UpdateInfo();
  }

  public void UpdateAudioClipsList()
  {
    Object[] allResources = Resources.FindObjectsOfTypeAll(typeof(AudioClip));

    _audioClipsSize = FillList(allResources, doSort: true);
    UpdateInfo();
  }

  public void UpdateMeshesList()
  {
    Object[] allResources = Resources.FindObjectsOfTypeAll(typeof(Mesh));

    FillList(allResources, doSort: false);
  }

  public void UpdateMaterialList()
  {
    Object[] allResources = Resources.FindObjectsOfTypeAll(typeof(Material));

    FillList(allResources, doSort: false);
  }

  /// <summary>
  /// Builds one Entry per object with its name, runtime size and the object itself, then replaces
  /// the list. It returns the summed size, or 0 for an empty array. Every row gets a preview
  /// button.
  /// </summary>
  public int FillList<T>(T[] items, bool doSort) where T : Object
  {
    int totalSize = 0;
    List<Entry> objs = new List<Entry>();

    for (int i = 0; i < items.Length; i++)
    {
      var item = items[i];

      Entry res = new Entry()
      {
        _name = item.name,
        _size = Profiler.GetRuntimeMemorySize(item),
        _userData = item
      };

      objs.Add(res);
      totalSize += res._size;
    }

    if (doSort)
    {
      // Sorts by size, largest first: sizes 10, 300, 50 become 300, 50, 10.
      objs.Sort((x, y) => y._size.CompareTo(x._size));
    }

    Clear();
    Fill(objs, true);
    return totalSize;
  }

  public class Entry
  {
    public string _name;
    public int _size;

    public object _userData;
  }

  public void Fill(List<Entry> items, bool showPreviewButton)
  {
    // Destroys the previous rows first, so Fill replaces the list instead of appending to it.
    Clear();

    foreach (var item in items)
    {
      AddItem(string.Format("{0} / {1}", item._name, GetSizeString(item._size)), showPreviewButton, item._userData);
    }
  }

  public void Toggle()
  {
    _visible = !_visible;
    _mainPanel.SetActive(_visible);
  }

  private void Clear()
  {
    foreach (DebugUILine item in _items)
    {
      Destroy(item.gameObject);
    }

    _items.Clear();
  }

  private void AddItem(string t, bool showButton, object userData)
  {
    // Activated explicitly in case the prefab asset is inactive. SetParent with true keeps the
    // world position instead of taking on the root's local space.
    DebugUILine newLine = Instantiate(_linePrefab);
    newLine.gameObject.SetActive(true);
    newLine.transform.SetParent(_root, true);
    _items.Add(newLine);

    newLine.Fill(t, showButton, userData);

    if (showButton)
    {
      // Only rows with a visible button subscribe, so plain rows never open a preview.
      newLine.onClick += ShowPreview;
    }
  }

  private void ShowPreview(DebugUILine line)
  {
    if (_previewPanel != null)
    {
      if (line._userData != null)
      {
        // Only Texture2D values can become sprites. Other textures, audio clips, meshes and
        // materials do nothing here.
        if (line._userData is Texture2D)
        {
          _buttonsPanel.SetActive(false);
          _previewPanel.SetActive(true);

          // The sprite covers the whole texture, pivots at its centre and maps 100 pixels per
          // unit.
          Texture2D texture = line._userData as Texture2D;

          //Convert to sprite so we can visualize it
          _previewPanelImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);

          _preivewPanelText.text = line._text.text;
        }
      }
    }
  }

  public void HidePreview()
  {
    //If a sprite was created - destroy it previously, or we'll be leaking memory
    if (_previewPanelImage.sprite != null)
    {
      Destroy(_previewPanelImage.sprite);
      _previewPanelImage.sprite = null;
    }

    _buttonsPanel.SetActive(true);
    _previewPanel.SetActive(false);
  }

  /// <summary>
  /// Picks the largest unit the value reaches and rounds to two decimals: 1536 gives 1.5 KB,
  /// 3145728 gives 3 MB, and 500 stays 500 B.
  /// </summary>
  private string GetSizeString(long length)
  {
    long sizeOfKB   = 1024;
    long sizeOfMB   = sizeOfKB * 1024;
    long sizeOfGB   = sizeOfMB * 1024;
    long sizeOfTB   = sizeOfGB * 1024;

    double size = length;
    string postfix = "B";

    if (length >= sizeOfTB)
    {
      size = System.Math.Round(length / ((double) sizeOfTB), 2);
      postfix = "TB";
    }
    else if (length >= sizeOfGB)
    {
      size = System.Math.Round(length / ((double)sizeOfGB), 2);
      postfix = "GB";
    }
    else if (length >= sizeOfMB)
    {
      size = System.Math.Round(length / ((double) sizeOfMB), 2);
      postfix = "MB";
    }
    else if (length >= sizeOfKB)
    {
      size = System.Math.Round(length / ((double)sizeOfKB), 2);
      postfix = "KB";
    }

    return string.Format("{0} {1}", size, postfix);
  }
}
