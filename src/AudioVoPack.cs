/*
 * Holds one set of voice-over and exclamation clips for a voice pack, which
 * AudioPlayerGlobalAudio.GetVoPack hands out by type. Besides the inspector fields it offers
 * GetRandomExclamation, which lazily builds a pool from a fixed subset of the named exclamations
 * plus _extraExclamations and returns a random member.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioVoPack : MonoBehaviour 
{
	public FCSoundClip	_lights_VO_bonus;
	public FCSoundClip	_lights_VO_onemore;
	public FCSoundClip	_lights_VO_chance;
	public FCSoundClip	_lights_VO_doublewildchance;
	public FCSoundClip	_lights_VO_1_Bonus;
	public FCSoundClip	_lights_VO_2_Bonus;
	public FCSoundClip	_lights_VO_3_Bonus;
	public FCSoundClip	_lights_VO_4_Bonus;
	public FCSoundClip	_lights_VO_5_Bonus;
	public FCSoundClip	_lights_VO_6_Bonus;
	public FCSoundClip	_lights_VO_7_Bonus;
	public FCSoundClip	_lights_VO_8_Bonus;
	public FCSoundClip	_lights_VO_9_Bonus;
	public FCSoundClip	_lights_VO_10_Bonus;
	public FCSoundClip _lights_VO_Retrigger;
	public FCSoundClip	_lights_VO_twomore;
	public FCSoundClip	_lights_VO_bonus_to_wild;
	public FCSoundClip	_lights_VO_five_of_a_kind;
	public FCSoundClip	_lights_VO_big_win;		
	public FCSoundClip	_lights_VO_mega_win;	
	public FCSoundClip	_lights_VO_epic_win;
	public FCSoundClip	_lights_VO_congratulations;
	public FCSoundClip  _lights_wild_chance;
	public FCSoundClip _bigWinVOBig;
	public FCSoundClip _bigWinVOMega;
	public FCSoundClip _bigWinVOEpic;
	public FCSoundClip _twoTimes;
	public FCSoundClip _threeTimes;
	public FCSoundClip _fiveTimes;
	
	//Extra Exclamations
	public FCSoundClip	_lights_VO_Amazing;	
	public FCSoundClip	_lights_VO_Awesome;	
	public FCSoundClip	_lights_VO_Crazy;	
	public FCSoundClip	_lights_VO_Fabulous;	
	public FCSoundClip	_lights_VO_GoodLuck;	
	public FCSoundClip	_lights_VO_ThankYou;	
	public FCSoundClip	_lights_VO_Wow;	
	public FCSoundClip	_lights_VO_YouAreAStar;	
	public FCSoundClip	_lights_VO_YouAreHavingFun;	
	public FCSoundClip	_lights_VO_YoureAWinner;	
	public FCSoundClip _lights_VO_Sweet;
	

	[Header("Lights Bonus Game Sounds")]
	public FCSoundClip _startVO;

	public FCSoundClip[] _youWonXBonusPrizeVO;
	
	public FCSoundClip _bonusPrizeSelectionVO;
	
	public FCSoundClip[] _youWonXBonusSelectionAnd7FreeSpinsVO;
	
	public FCSoundClip _freeGamesStartVO;
	
	public FCSoundClip _levelUpVO;
	
	public FCSoundClip _totalBonusPrizesVO;
	
	public FCSoundClip[] _selectionsRemainingVO;
	
	public FCSoundClip _youWon7FreeGames;
	public FCSoundClip _youWon12FreeGames;
	public FCSoundClip _youWon50FreeGames;
	
	public FCSoundClip _selectADragon;
	public FCSoundClip _tapTheScreen;
	public FCSoundClip _youWonPachinko;
	public FCSoundClip[] _wonCredits;

	public FCSoundClip[] _extraExclamations;

	/// <summary>
	/// Built on first use by CreateRandomExclamationsList; while it is null or empty, each
	/// GetRandomExclamation call rebuilds it.
	/// </summary>
	private List<FCSoundClip> _randomExclamations;
	
	/// <summary>
	/// Only Amazing, Awesome, Crazy, Fabulous, Wow and Sweet are checked, and only those with an
	/// assigned clip join the pool. GoodLuck, ThankYou, YouAreAStar, YouAreHavingFun and
	/// YoureAWinner never do. Every _extraExclamations entry is added without a clip check.
	/// </summary>
	private void CreateRandomExclamationsList()
	{
		_randomExclamations = new List<FCSoundClip>();
		
		#region Create Random Exclamations List
		if (_lights_VO_Amazing._audioClip != null)
			_randomExclamations.Add (_lights_VO_Amazing);
			
		if (_lights_VO_Awesome._audioClip != null)
			_randomExclamations.Add (_lights_VO_Awesome);
			
		if (_lights_VO_Crazy._audioClip != null)
			_randomExclamations.Add (_lights_VO_Crazy);
			
		if (_lights_VO_Fabulous._audioClip != null)
			_randomExclamations.Add (_lights_VO_Fabulous);
		
		if (_lights_VO_Wow._audioClip != null)
			_randomExclamations.Add (_lights_VO_Wow);

		if(_lights_VO_Sweet._audioClip != null)
			_randomExclamations.Add(_lights_VO_Sweet);

		foreach (FCSoundClip _exclamation in this._extraExclamations)
		{
			this._randomExclamations.Add(_exclamation);
		}
		#endregion
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so each pooled clip is equally
	/// likely; with six entries the index runs 0 to 5. The pool is kept once non-empty, so fields
	/// edited after the first call are not seen.
	/// </summary>
	public FCSoundClip GetRandomExclamation()
	{
		if (_randomExclamations == null || _randomExclamations.Count == 0)
		{
			CreateRandomExclamationsList();
		}
		
		return _randomExclamations[Random.Range(0, _randomExclamations.Count)];
	}
}
