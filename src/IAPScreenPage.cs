/*
 * On Start, asks the shared IAPScreenV2 instance to build coin or gem packages according to
 * _pageType, so that instance must already exist.
 */
using UnityEngine;

public class IAPScreenPage : MonoBehaviour
{
	public enum			PageType
	{
		Coins,
		Gems
	}

	public PageType		_pageType;
	
	// Use this for initialization
	void Start ()
	{
		IAPScreenV2		iapScreen		= IAPScreenV2.instance;

		if (_pageType == PageType.Coins)
		{
			iapScreen.CreateCoinPackages();
		}
		else
		{
			iapScreen.CreateGemPackages();
		}
	}
}
