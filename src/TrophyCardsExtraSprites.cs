/*
 * Holds four sprite references set in the Inspector; it has no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrophyCardsExtraSprites : MonoBehaviour {
	#region Variables
	public Sprite _cardPackSprite;
	public Sprite _lowerBackgroundLayer;
	public Sprite _completeSpriteBackground;
	public Sprite _trophyCardLogo;
	#endregion

}
