/*
 * Holds one reward chest's tuning row, parsed from a tab-separated line. It also provides a
 * serializable view that copies those values into UI text and activates the matching chest
 * graphic. Instances come only from Parse, because the constructor is private.
 */
using System;
using System.Globalization;
using UnityEngine;

public class QuestChestInfo
{
    private QuestChestInfo()
    {
    }

    public int _id { get; private set; }
    public string _name { get; private set; }
    public string _coinRewardText { get; private set; }
    public string _extraRewardText { get; private set; }
    public int _gemCost { get; private set; }
    public int _gemReward { get; private set; }
    public int _pinataPoints { get; private set; }
    public int _unlockLevel { get; private set; }
    public float _collectTime { get; private set; }

    /// <summary>
    /// Fields are read in a fixed order: name, collect time, gem cost, unlock level, coin text, gem
    /// reward, pinata points, then optional extra text. Empty entries are dropped, so an empty
    /// column shifts every later field. Too few fields or a bad number is logged and returns null,
    /// so callers must handle null.
    /// </summary>
    public static QuestChestInfo Parse(string data, int id)
    {
        try
        {
            QuestChestInfo info = new QuestChestInfo();
            string[] fields = data.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries);
            int index = 0;
            info._id = id;
            info._name = fields[index++];
            // float.Parse uses the invariant culture, so the decimal separator is a dot; int.Parse
            // uses the current culture.
            info._collectTime = float.Parse(fields[index++], CultureInfo.InvariantCulture);
            info._gemCost = int.Parse(fields[index++]);
            info._unlockLevel = int.Parse(fields[index++]);
            info._coinRewardText = fields[index++];
            info._gemReward = int.Parse(fields[index++]);
            info._pinataPoints = int.Parse(fields[index++]);
            // The extra reward text is set only when an eighth field exists; otherwise it stays
            // null.
            if (index < fields.Length)
            {
                info._extraRewardText = fields[index++];
            }
            return info;
        }
        catch (Exception e)
        {
            FC.Debug.LogError("QuestChestInfo: error parsing: " + e.Message);
        }
        return null;
    }

    [Serializable]
    public class View
    {
        public TextBoxProxy _coins;
        public TextBoxProxy _gems;
        public TextBoxProxy _cards;
        public TextBoxProxy _extraText;
        public GameObject[] _chests;

        /// <summary>
        /// Unassigned widgets are skipped, so a view may wire only some of them.
        /// </summary>
        public void Fill(QuestChestInfo info)
        {
            if (_coins != null)
            {
                _coins.text = info._coinRewardText;
            }
            if (_gems != null)
            {
                _gems.text = info._gemReward.ToString("N0");
            }
            if (_cards != null)
            {
                _cards.text = info._pinataPoints.ToString("N0");
            }
            if (_extraText != null)
            {
                _extraText.text = info._extraRewardText;
            }
            if (_chests != null)
            {
                // Chest graphics are indexed by chest id. For example, id 1 activates only
                // _chests[1], and an id outside the array hides them all.
                for (int i = 0, count = _chests.Length; i < count; i++)
                {
                    _chests[i].SetActive(i == info._id);
                }
            }
        }
    }
}
