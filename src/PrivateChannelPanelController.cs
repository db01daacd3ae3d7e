using UnityEngine;
using UnityEngine.UI;

public class PrivateChannelPanelController : MonoBehaviour
{
    [SerializeField] private InputField channelNameInput;

    public void OnJoinButtonClicked()
    {
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        FindObjectOfType<Timer>().ResetTimer();
        FindObjectOfType<GameManager>().roomName = channelNameInput.text;
        PhotonNetwork.LeaveRoom();
    }

    public void OnBackButtonClicked()
    {
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        FindObjectOfType<LobbyInterfaceController>().ShowMain();
    }
}
