/*
 * Holds data for a collectable card and for a season. A card's file path is built under
 * trophy-cards and checked with the download manager. A season is complete once every required
 * trophy ID has been collected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CollectableCard
{
	public string _number;
	public string _name;
	public string _fileName;
	public int _stars;
	public int _displayRarity;
	public int _dropRarity;

	public string FullFileName
	{
		// For _fileName "x" this gives "trophy-cards/x.png".
		get { return string.Format("{0}/{1}.png", "trophy-cards", _fileName); }
	}

	public bool IsDownloaded()
	{
		return DownloadManager.instance.IsFileDownloaded(FullFileName);
	}
}

public class TrophyCardSeason
{
	public int _seasonNumber;
	public List<int> _requiredTrophies;
	public DateTime _endTime;
	public double _completionReward;
	public bool _showDate;

	public bool IsSeasonComplete(HashSet<int> collectedTrophies)
	{
		// An empty _requiredTrophies list makes the season complete at once.
		for (int i = 0; i < _requiredTrophies.Count; i++)
		{
			if (collectedTrophies.Contains(_requiredTrophies[i]) == false)
			{
				return false;
			}
		}
		return true;
	}
}
