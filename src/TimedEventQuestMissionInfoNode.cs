/*
 * Shows one quest line: its instruction text, plus either its number while unfinished or the
 * completed state, with the two roots always shown opposite each other.
 */
using UnityEngine;
using FC;

public class TimedEventQuestMissionInfoNode : MonoBehaviour
{
	[Header("UI")]
	public TextBoxProxy _missionText;
	public TextBoxProxy _missionNumber;
	public GameObject   _completedRoot;
	public GameObject   _activeRoot;
	
	public void Init(Quest quest, bool complete, int number)
	{
		_missionText.text = quest.GetInstructionsText();
		
		if (!complete)
		{
			_missionNumber.text = number.ToString();
		}
		
		_completedRoot.gameObject.SetActive(complete);
		_activeRoot.gameObject.SetActive(!complete);
	}
}
