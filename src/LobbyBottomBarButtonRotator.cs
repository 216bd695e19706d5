/*
 * Each frame shows one bottom-bar button. The review button wins whenever it should show;
 * otherwise the Facebook button appears only while the player is not logged in. Clicking it asks
 * the lobby bottom bar to connect.
 */
using UnityEngine;

public class LobbyBottomBarButtonRotator : MonoBehaviour
{
    public ReviewButtonLobby _reviewButton;
    public GameObject _facebookButton;

    void Update()
    {
        if (_reviewButton.ShouldShowButton())
        {
            _reviewButton.gameObject.SetActive(true);
            _facebookButton.SetActive(false);
        }
        else
        {
            _reviewButton.gameObject.SetActive(false);
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                _facebookButton.SetActive(false);
            }
            else
            {
                _facebookButton.SetActive(true);
            }
        }
    }

    public void ClickedFacebookButton()
    {
        LobbyBottomBar.instance.ConnectToFB("bottom bar");
    }


}
