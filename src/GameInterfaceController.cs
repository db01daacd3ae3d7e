/*
 * Switches the top-level screen among the loading, lobby, in-game and error panels and plays UI
 * sounds. Each Show method turns the four panels off before enabling one, so exactly one of them
 * is active after any of these calls; the common panel is switched on by ShowInit and left alone
 * by HiddenAll.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInterfaceController : MonoBehaviour
{

    [SerializeField] private AudioSource backgroundSound;
    [SerializeField] private GameObject loading;
    [SerializeField] private GameObject lobby;
    [SerializeField] private GameObject inGame;
    [SerializeField] private GameObject error;
    [SerializeField] private GameObject common;
    [SerializeField] private AudioSource buttonSound;

    public void ShowInit()
    {
        loading.gameObject.SetActive(true);
        common.gameObject.SetActive(true);
        lobby.gameObject.SetActive(false);
        inGame.gameObject.SetActive(false);
        error.gameObject.SetActive(false);
    }

    public void ShowLobby()
    {
        HiddenAll();
        lobby.gameObject.SetActive(true);
        // Entering the lobby starts the background audio again each time, since Play restarts the
        // clip.
        backgroundSound.Play();
    }

    public void ShowInGame()
    {
        HiddenAll();
        inGame.gameObject.SetActive(true);
    }

    public void ShowError(string errorMessage)
    {
        HiddenAll();
        error.gameObject.SetActive(true);
        // The error panel must carry an ErrorMessageController, which receives the text to show.
        error.GetComponent<ErrorMessageController>().ShowErrorMessage(errorMessage);
    }

    public void HiddenAll()
    {
        loading.gameObject.SetActive(false);
        lobby.gameObject.SetActive(false);
        inGame.gameObject.SetActive(false);
        error.gameObject.SetActive(false);
    }

    public string GetCurrentInterface()
    {
        // Checks run in a fixed order and return the first active panel's object name, or null
        // when none of the four is active.
        if (loading.gameObject.activeSelf)
        {
            return loading.gameObject.name;
        }
        else if (lobby.gameObject.activeSelf)
        {
            return lobby.gameObject.name;
        }
        else if (inGame.gameObject.activeSelf)
        {
            return inGame.gameObject.name;
        }
        else if (error.gameObject.activeSelf)
        {
            return error.gameObject.name;
        }

        return null;
    }

    public void PlayButtonClickedSound()
    {
        buttonSound.Play();
    }
}
