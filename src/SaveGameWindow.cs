/*
 * Keeps numbered snapshots of the persisted game data in a Saves folder under persistentDataPath,
 * with a JSON index file that lists each snapshot's guid, time, coins, level and slot.
 * SaveGameWindow reads that index in Start and spawns one SaveGameNode row per entry, sorted by
 * slot. A row's LoadGame calls back through the static instance. SaveGame updates or appends the
 * index entry, copies the current data into the slot's folder and rebuilds the rows. Loading a
 * slot or starting a new game turns off further saves and quits the application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

public class SaveGameNode : MonoBehaviour
{
	public class SaveData
	{
		public string guid;

		public string timestamp;

		public string credits;

		public string level;

		public int slot;

		/// <summary>
		/// Captures the current guid, level, local time and coin count formatted with group
		/// separators, for example 1234567 shown as "1,234,567" under an en-US culture; slot is
		/// left for the caller to set.
		/// </summary>
		public void SetData()
		{
			PersistedData data = DataPersister.instance._data;
			guid = data.guid;
			timestamp = DateTime.Now.ToString();
			credits = data.numCoins.ToString("N0");
			level = data.xpLevel.ToString();
		}
	}

	public TextMeshProUGUI _guid;

	public TextMeshProUGUI _timestamp;

	public TextMeshProUGUI _credits;

	public TextMeshProUGUI _level;

	public TextMeshProUGUI _slot;

	private SaveData _data;

	/// <summary>
	/// Keeps the entry so LoadGame knows which slot folder to restore.
	/// </summary>
	public void Init(SaveData data)
	{
		_data = data;
		_guid.text = string.Format("GUID: {0}", _data.guid);
		_timestamp.text = $"Timestamp: {_data.timestamp}";
		_credits.text = $"Credits: {_data.credits}";
		_level.text = $"Level: {_data.level}";
		_slot.text = $"Slot {_data.slot}";
	}

	public void LoadGame()
	{
		SaveGameWindow.instance.LoadGame(_data.slot);
	}
}
public class SaveGameWindow : MonoBehaviour
{
	public TextMeshProUGUI _guid;

	public GameObject _nodePrefab;

	public Transform _nodeRoot;

	/// <summary>
	/// Set in Start and cleared in OnDestroy; SaveGameNode rows reach the window only through it.
	/// </summary>
	public static SaveGameWindow instance;

	private SaveGameNode.SaveData[] _data;

	private static string SAVE_PATH => Path.Combine(Application.persistentDataPath, "Saves");

	private void Start()
	{
		instance = this;
		_guid.text = string.Format("GUID: {0}", DataPersister.instance._data.guid);
		// The index file is a JSON array of SaveData, rewritten in full by SaveGame.
		string indexPath = Path.Combine(SAVE_PATH, "data.exe");
		if (Directory.Exists(SAVE_PATH) && File.Exists(indexPath))
		{
			string json = File.ReadAllText(indexPath);
			_data = JsonFx.Json.JsonReader.Deserialize<SaveGameNode.SaveData[]>(json);
			if (_data != null)
			{
				// Sorted by slot so the rows follow slot order, whatever order the file holds.
				_data = _data.OrderBy((SaveGameNode.SaveData d) => d.slot).ToArray();
				for (int i = 0; i < _data.Length; i++)
				{
					GameObject node = UnityEngine.Object.Instantiate(_nodePrefab);
					node.GetComponent<SaveGameNode>().Init(_data[i]);
					node.transform.SetParent(_nodeRoot, worldPositionStays: false);
				}
			}
		}
	}

	public void Hide()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void CopyGuidToClipboard()
	{
		GUIUtility.systemCopyBuffer = DataPersister.instance._data.guid;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public void SaveGame()
	{
		List<SaveGameNode.SaveData> saves = new List<SaveGameNode.SaveData>();
		if (_data != null && _data.Length > 0)
		{
			saves.AddRange(_data);
		}
		SaveGameNode.SaveData saveData = new SaveGameNode.SaveData();
		saveData.SetData();
		bool replaced = false;
		int i = 0;
		// A matching guid reuses that entry's list position as its slot. With entries A at 0 and B
		// at 1, saving as B replaces position 1 and keeps slot 1, while a new guid C is appended
		// as slot 2.
		for (int count = saves.Count; i < count; i++)
		{
			if (saves[i].guid == saveData.guid)
			{
				saveData.slot = i;
				saves[i] = saveData;
				replaced = true;
				break;
			}
		}
		if (!replaced)
		{
			saveData.slot = saves.Count;
			saves.Add(saveData);
		}
		if (!Directory.Exists(SAVE_PATH))
		{
			Directory.CreateDirectory(SAVE_PATH);
		}
		string path = Path.Combine(SAVE_PATH, saveData.slot.ToString());
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		File.WriteAllText(Path.Combine(SAVE_PATH, "data.exe"), JsonFx.Json.JsonWriter.Serialize(saves));
		// The current data is written to its usual files first, so the copy into the slot folder
		// reflects this moment.
		DataPersister.instance.SaveData();
		DataPersister.instance.CopySaves(path, load: false);
		ReloadData();
	}

	/// <summary>
	/// Clears the existing rows, then re-runs Start, which re-reads the index file and spawns the
	/// rows again.
	/// </summary>
	private void ReloadData()
	{
		for (int i = 0; i < _nodeRoot.childCount; i++)
		{
			UnityEngine.Object.Destroy(_nodeRoot.GetChild(i).gameObject);
		}
		Start();
	}

	/// <summary>
	/// Saves are switched off and the app quits only when CopySaves reports success.
	/// </summary>
	public void LoadGame(int slot)
	{
		string sourceFolder = Path.Combine(SAVE_PATH, slot.ToString());
		if (DataPersister.instance.CopySaves(sourceFolder, load: true))
		{
			DataPersister.instance._allowSaves = false;
			Application.Quit();
		}
	}

	/// <summary>
	/// Deletes the save files, turns off _allowSaves and quits, so the next launch starts without
	/// them.
	/// </summary>
	public void NewGame()
	{
		DataPersister.instance.DeleteSaveFiles();
		DataPersister.instance._allowSaves = false;
		Application.Quit();
	}
}
