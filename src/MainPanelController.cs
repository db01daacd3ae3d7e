/*
 * Drives the lobby's main panel and the ready-up flow before a round. Toggling Ready publishes the
 * player's name, character, ready and alive flags as Photon player properties, then, from
 * RoundManager's state and a count of ready players, either starts a shared 10-second startRound
 * countdown through Timer or cancels one for everyone. Init and CancelReady run locally or on
 * every client by RPC, and Init shows either the ready button or, while a round is playing, the
 * button that moves the camera to the next alive player.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MainPanelController : MonoBehaviour
{
    /// <summary>
    /// True between SetReady and CancelReady; ReadyButtonProccess reads it to decide whether a
    /// click means ready or cancel.
    /// </summary>
    public bool isPlayerReady;
    [SerializeField] public Timer timer;
    [SerializeField] public PhotonView photonView;
    [SerializeField] public Button readyButton;
    [SerializeField] public Button inventoryButton;
    [SerializeField] public Button privateChannelButton;
    [SerializeField] public Button randomChannelButton;
    [SerializeField] public Button anotherPlayerButton;

    public void RequestInitPanelToAllPlayer()
    {
        photonView.RPC("Init", PhotonTargets.All);
    }

    [PunRPC]
    public void Init()
    {
        // Every Init gives the ready button its unready look and re-enables the other lobby
        // buttons.
        CancelReady();
        if (FindObjectOfType<RoundManager>().GetRoundState() == RoundManager.RoundState.playing)
        {
            readyButton.gameObject.SetActive(false);
            anotherPlayerButton.gameObject.SetActive(true);
        }
        else
        {
            readyButton.gameObject.SetActive(true);
            anotherPlayerButton.gameObject.SetActive(false);
        }
    }

    IEnumerator ReadyButtonProccess()
    {
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        User user = FindObjectOfType<PlayerInfo>().user;
        Hashtable props;
        if (isPlayerReady == false)
        {
            // The button stays disabled while waiting on ImAnNpc.CheckApplicationState, so a
            // second click cannot start another pass in the meantime.
            readyButton.interactable = false;
            yield return FindObjectOfType<ImAnNpc>().CheckApplicationState();
            SetReady();
            props = new Hashtable()
            {
                {"playerName", user.playerName},
                {"currentCharacter", user.currentCharacter},
                {"isPlayerReady", true},
                {"playerAlive", true}
            };
            PhotonNetwork.player.SetCustomProperties(props);
            // Example: in waitForPlayer with two ready players the count exceeds 1, so the round
            // state moves to startCountDown and a 10-second startRound timer is written to the
            // room.
            if (FindObjectOfType<RoundManager>().GetRoundState() == RoundManager.RoundState.waitForPlayer && CheckPlayersReadyAndStart())
            {
                FindObjectOfType<RoundManager>().SetRoundState(RoundManager.RoundState.startCountDown);
                FindObjectOfType<Timer>().SetTimer(10, Timer.ExcuteFunctionNames.startRound);
            }
            else
            {
                // Called locally, not by RPC, so only this player sees the waiting text.
                FindObjectOfType<GameMessageController>().ShowMessage("Wait for player..");
            }

            readyButton.interactable = true;
        }
        else
        {
            readyButton.interactable = false;
            // Cancelling also marks the player as not alive.
            props = new Hashtable()
            {
                {"playerName", user.playerName},
                {"currentCharacter", user.currentCharacter},
                {"isPlayerReady", false},
                {"playerAlive", false}
            };
            PhotonNetwork.player.SetCustomProperties(props);
            if (FindObjectOfType<RoundManager>().GetRoundState() == RoundManager.RoundState.startCountDown)
            {
                // Example: if three players were ready and one cancels, two remain and the
                // countdown goes on; if two were ready, one remains and the start is aborted for
                // everyone.
                if (CheckPlayersReadyAndStart() == false)
                {
                    FindObjectOfType<RoundManager>().SetRoundState(RoundManager.RoundState.waitForPlayer);
                    FindObjectOfType<Timer>().RequestResetTimerAllPlayer();
                    FindObjectOfType<GameMessageController>().SendGameMessageOnSetTimeToAllPlayer("Canceled start game by another player",3);
                    // Every player's flags are reset, not only this one's, so all clients must
                    // ready up again; RequestAbleButtonToAllPlayer then returns every ready button
                    // to its unready state.
                    foreach (PhotonPlayer player in PhotonNetwork.playerList)
                    {
                        Hashtable playerCustomProperties = player.CustomProperties;
                        playerCustomProperties["isPlayerReady"] = false;
                        playerCustomProperties["playerAlive"] = false;
                        player.SetCustomProperties(playerCustomProperties);
                    }

                    RequestAbleButtonToAllPlayer();
                }
                else
                {
                    // Enough players are still ready, so only this client's panel goes back to
                    // unready and its waiting message is cleared.
                    CancelReady();
                    FindObjectOfType<GameMessageController>().ShowMessage(string.Empty);
                }
            }
            else
            {
                CancelReady();
                FindObjectOfType<GameMessageController>().ShowMessage(string.Empty);
            }

            readyButton.interactable = true;
        }
    }

    public void OnPlayerReadyButtonClicked()
    {
        StartCoroutine(ReadyButtonProccess());
    }

    public void SetReady()
    {
        isPlayerReady = true;
        // The same button doubles as Cancel while ready; the other three lobby buttons stay locked
        // until CancelReady re-enables them.
        readyButton.GetComponentInChildren<Text>().text = "Cancel";
        ColorBlock cb = readyButton.colors;
        cb.normalColor = new Color(1f, 0.193f, 0.235f, 0.5f);
        cb.highlightedColor = new Color(1f, 0.193f, 0.235f, 0.5f);
        readyButton.colors = cb;
        inventoryButton.interactable = false;
        privateChannelButton.interactable = false;
        randomChannelButton.interactable = false;
    }

    public void RequestAbleButtonToAllPlayer()
    {
        // Sends CancelReady to every client, this one included.
        photonView.RPC("CancelReady", PhotonTargets.All);
    }

    [PunRPC]
    public void CancelReady()
    {
        isPlayerReady = false;
        readyButton.GetComponentInChildren<Text>().text = "Ready";
        ColorBlock cb = readyButton.colors;
        cb.normalColor = new Color(0.16f, 0.6415f, 0.218f, 0.5f);
        cb.highlightedColor = new Color(0.16f, 0.6415f, 0.218f, 0.5f);
        readyButton.colors = cb;
        inventoryButton.interactable = true;
        privateChannelButton.interactable = true;
        randomChannelButton.interactable = true;
    }

    public void OnInventoryButtonClicked()
    {
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        // Showing the inventory first matters, because FindObjectOfType skips inactive objects;
        // SetUserInfo must also load the user before InitSelectButtons reads it.
        FindObjectOfType<LobbyInterfaceController>().ShowInventory();
        FindObjectOfType<InventoryPanelController>().SetUserInfo();
        FindObjectOfType<InventoryPanelController>().InitSelectButtons();
    }
    
    public void OnPrivateChannelButtonClicked()
    {
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        FindObjectOfType<LobbyInterfaceController>().ShowPrivateChannel();
    }

    public void OnAnotherPlayerButtonClicked()
    {
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        FindObjectOfType<MainCameraController>().ChangeTargetNextAlivePlayer();
    }
    
    public void OnRandomChannelButtonClicked()
    {
        privateChannelButton.interactable = false;
        randomChannelButton.interactable = false;
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        // ResetTimer also zeroes the room's timer properties, so it runs before LeaveRoom, while
        // this client is still in the room.
        FindObjectOfType<Timer>().ResetTimer();
        FindObjectOfType<GameManager>().roomName = string.Empty;
        PhotonNetwork.LeaveRoom();
    }

    public bool CheckPlayersReadyAndStart()
    {
        int playerCount = 0;
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            // Example: of three players, one ready, one ready but inactive and one not ready give
            // a count of 1, so the result is false.
            if (!player.IsInactive && player.CustomProperties.TryGetValue("isPlayerReady", out object isPlayerReady))
            {
                if ((bool) isPlayerReady)
                {
                    playerCount++;
                }
            }
        }

        RoundManager.RoundState roundState = FindObjectOfType<RoundManager>().GetRoundState();
        // during the countdown it tells whether enough players stay ready
        if ((roundState == RoundManager.RoundState.waitForPlayer || roundState == RoundManager.RoundState.startCountDown) && playerCount > 1)
        {
            return true;
        }

        return false;
    }
}
