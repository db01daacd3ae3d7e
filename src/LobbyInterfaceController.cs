/*
 * Switches the lobby among the main, inventory, sign-up and private-channel panels by hiding all
 * four and activating one. Showing the main panel also calls MainPanelController.Init, so its
 * ready and spectate buttons match the current round state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LobbyInterfaceController : MonoBehaviour
{
    [SerializeField] private GameObject main;
    [SerializeField] private GameObject inventroy;
    [SerializeField] private GameObject signUp;
    [SerializeField] private GameObject privateChannel;

    public void ShowMain()
    {
        HiddenAll();
        main.gameObject.SetActive(true);
        // Init runs on every return to the main panel, resetting the local ready button to its
        // unready state each time.
        main.GetComponent<MainPanelController>().Init();
    }

    public void ShowInventory()
    {
        HiddenAll();
        inventroy.gameObject.SetActive(true);
    }

    public void ShowSignUp()
    {
        HiddenAll();
        signUp.gameObject.SetActive(true);
    }

    public void ShowPrivateChannel()
    {
        HiddenAll();
        main.gameObject.SetActive(false);
        privateChannel.gameObject.SetActive(true);
    }

    public void HiddenAll()
    {
        main.gameObject.SetActive(false);
        inventroy.gameObject.SetActive(false);
        signUp.gameObject.SetActive(false);
        privateChannel.gameObject.SetActive(false);
    }

    public string GetCurrentInterface()
    {
        // The first active panel in the order inventory, sign-up, main, private channel decides
        // the result; null means all four are hidden.
        if (inventroy.gameObject.activeSelf)
        {
            return inventroy.gameObject.name;
        }
        else if (signUp.gameObject.activeSelf)
        {
            return signUp.gameObject.name;
        }
        else if (main.gameObject.activeSelf)
        {
            return main.gameObject.name;
        }
        else if (privateChannel.gameObject.activeSelf)
        {
            return privateChannel.gameObject.name;
        }

        return null;
    }
}
