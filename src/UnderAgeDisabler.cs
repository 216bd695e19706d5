/*
 * On enable, hides its GameObject based on the stored age flag. A set-age button stays visible
 * only for under-age users whose wait to choose again has passed. Any other object stays visible
 * only for users who are not under age.
 */
using UnityEngine;

using DG.Tweening;

public class UnderAgeDisabler : MonoBehaviour
{
	public bool _isSetAgeButton;

	private void OnEnable()
	{
        if (DataPersister.instance._data.IsUnderAge())
        {
            if (_isSetAgeButton)
            {
                // Compares server UTC time with the stored earliest time the age may be chosen
                // again.
                if (ServerTimeManager.instance.GetServerTimeUtcNow(false) < DataPersister.instance._log.canSelectAgeAgainTime)
                {
                    this.gameObject.SetActive(false);
                }
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
        else if (_isSetAgeButton)
        {
            this.gameObject.SetActive(false);
        }
	}
}
