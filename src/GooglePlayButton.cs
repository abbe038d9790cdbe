/*
 * Shows one of two sprites on Icon by polling the social sign-in state every frame. Login toggles
 * the state: it authenticates when signed out and signs out of Play Games when signed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class GooglePlayButton : MonoBehaviour
{
    public Sprite loggedIn;
    public Sprite loggedOut;

    public Image Icon;

	void Start ()
    {

	}
	
	void Update ()
    {
        if(Icon != null)
        {
            if(Icon.sprite != loggedIn && Social.localUser.authenticated)
            {
                Icon.sprite = loggedIn;
            }
            else if (Icon.sprite != loggedOut && !Social.localUser.authenticated)
            {
                Icon.sprite = loggedOut;
            }
        }
	}

    public void Login()
    {
        //if not logged in then log in
        if(!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool success) => {
                // The callback only logs the result; the icon changes through Update's polling.
                Debug.Log("CONNECTED TO GOOGLE PLAY: " + success);
            });
        }
        //if logged in then log out
        else
        {
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
    }
}
