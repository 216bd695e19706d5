/*
 * Shows past tournament results as a list of rows built from the tournament manager's history,
 * capped at _maxNumSlotsDisplayed. If the history has not loaded by the time the window is shown,
 * a coroutine polls each frame until it appears, then builds the rows. The loading text switches
 * once to a timeout message after the manager's wait limit. Rows stack downward from
 * _topSlotPosition, spaced by _slotDistance.
 */
using System;
using System.Collections;
using UnityEngine;

public class TournamentHistoryScreen : FullScreenWindow
{
    public Transform _topSlotPosition;
    public TournamentHistorySlot _slotPrefab;
    public float _slotDistance = 20;
    public int _maxNumSlotsDisplayed;

    public GameObject _loadingSection;
    public tk2dTextMesh _loadingText;
    public GameObject _loadedSection;

    TournamentUserScore[] _data;
    TournamentHistorySlot[] _slots;

    public override void Start()
    {
        // The history may still be null here; AfterShow checks it and waits if needed.
        _data = TournamentDataManager.instance._tournamentHistory;
        _loadingSection.SetActive(true);
        _loadedSection.SetActive(false);
        base.Start();

        DoneLoading();
    }

    protected override void AfterShow()
    {
        if (_data == null)
        {
            StartCoroutine(WaitForDataCor());
            return;
        }

        Initialize();
    }

    IEnumerator WaitForDataCor()
    {
        DateTime startTime = DateTime.Now;
        bool changedText = false;

        // The wait has no limit. Passing the timeout changes the loading text only once; polling
        // continues until the data arrives.
        while (TournamentDataManager.instance._tournamentHistory == null)
        {
            yield return 1;

            if (!changedText)
            {
                if (startTime.AddSeconds(TournamentDataManager.NUM_SECONDS_WAIT_FOR_DATA) < DateTime.Now)
                {
                    _loadingText.text = TournamentDataManager.REQUEST_TIMEOUT_TEXT;
                    _loadingText.Commit();
                    changedText = true;
                }
            }
        }

        _data = TournamentDataManager.instance._tournamentHistory;

        Initialize();
    }

    void Initialize()
    {
        _loadingSection.SetActive(false);
        _loadedSection.SetActive(true);

        // For example, a cap of 10 with 4 history entries builds 4 rows.
        int numSlots = Mathf.Min(_maxNumSlotsDisplayed, _data.Length);
        _slots = new TournamentHistorySlot[numSlots];
        for (int i = 0; i < numSlots; i++)
        {
            _slots[i] = CreateSlot(_data[i], i, _topSlotPosition);
        }
    }

    TournamentHistorySlot CreateSlot(TournamentUserScore data, int index, Transform basePosition)
    {
        TournamentHistorySlot go = Instantiate(_slotPrefab);
        go.name = string.Format("Tournament history slot {0}", index);
        go.SetData(data);
        go.transform.position = basePosition.position;
        // Rows share the top marker's parent and start at its world position.
        go.transform.parent = basePosition.parent;

        // Translate uses the row's local axes by default. For example, index 3 with a distance of
        // 20 moves the row 60 units down.
        go.transform.Translate(0.0f, -1.0f * _slotDistance * index, 0.0f);

        return go;
    }
}
