/*
 * On Awake, shows the tuning value _fbcr in the sibling TextBoxProxy, formatted "N0" without
 * decimals.
 */
using UnityEngine;

/*
* The main reward text is determined here so we can handle various cases runtime.
*/
[RequireComponent(typeof(TextBoxProxy))]
public class FacebookRewardText : MonoBehaviour
{
    void Awake()
    {
        GetComponent<TextBoxProxy>().text = TuningDataManager._data._fbcr.ToString("N0");
    }
}
