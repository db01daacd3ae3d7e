/*
 * Runs a match round shared through Photon room and player custom properties. The room's
 * RoundState entry records the phase, while each player's ready, alive and name entries decide who
 * plays, who is counted and who wins. StartRound arrives as an RPC on every client: the master
 * builds NPCs and starts a 180-second timer, and each ready client spawns its character and wires
 * the joystick and buttons to it. Deaths reported by CharacterController call
 * CheckIsRoundFinished, which a second later ends the round once at most one player is alive,
 * awarding points and showing the winner panel everywhere. The lobby and reward panels are also
 * switched here.
 */
using ExitGames.Client.Photon;
using MoreMountains.Tools;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class RoundManager : MonoBehaviour
{
    public enum RoundState
    {
        waitForPlayer,
        startCountDown, // you don't need it. just to make more robust 
        playing,
        scoreTable,
        end,
    }

    [SerializeField] PhotonView photonView;
    [SerializeField] GameObject characterJoystick;
    [SerializeField] Button attackButton;
    [SerializeField] Button npcButton;
    [SerializeField] Text alivePlayerCountView;
    [SerializeField] GameObject winnerPanel;
    [SerializeField] Text winnerPointView;
    [SerializeField] Text winnerPlayerNameView;
    [SerializeField] GameObject rewardPanel;
    [SerializeField] Text rewardPointView;
    [SerializeField] Text rewardTitleView;
    [SerializeField] Button rewardOkButton;

    /// <summary>
    /// The local character built in StartRound; it supplies the handlers wired to the joystick and
    /// buttons.
    /// </summary>
    GameObject player;

    void Start()
    {
        winnerPanel.gameObject.SetActive(false);
        rewardPanel.gameObject.SetActive(false);
    }

    public void RequestStartRoundToAllPlayer()
    {
        photonView.RPC("StartRound", PhotonTargets.All); // [*2]
    }

    [PunRPC]
    public void StartRound()
    {
        object isPlayerReady, currentCharacter;

        // when the round start, master client build characters.
        if (PhotonNetwork.isMasterClient)
        {
            // Each ready player's chosen character is collected so the builder can create NPCs
            // from the list; players lacking either property are left out.
            var characterNameList = new System.Collections.Generic.List<InventoryPanelController.CharacterName>();

            // get ready player and make NPC character
            foreach (PhotonPlayer p in PhotonNetwork.playerList)
            {
                if (p.CustomProperties.TryGetValue(ImAnNpc.PLAYER_READY, out isPlayerReady)
                    && (bool)isPlayerReady
                    && p.CustomProperties.TryGetValue(ImAnNpc.PLAYER_CURRENT_CHARACTER, out currentCharacter))
                {
                    characterNameList.Add((InventoryPanelController.CharacterName)currentCharacter);
                }
            }
            FindObjectOfType<CharacterBuilder>().BuildNpcCharactersOnServer(characterNameList);

            // start round timer, if timer is down end round
            FindObjectOfType<Timer>().SetTimer(180, Timer.ExcuteFunctionNames.roundCountDown);

        }

        // sometimes multiple[*2] this could be called, so it it just run once for a player
        if (GetRoundState() != RoundState.playing)
        {
            // Writing only on a change keeps repeated StartRound calls from resending the room
            // property.
            SetRoundState(RoundState.playing);
        }

        if (PhotonNetwork.player.CustomProperties.TryGetValue(ImAnNpc.PLAYER_READY, out isPlayerReady))
        {
            if ((bool)isPlayerReady)
            {
                // check player's current selected character and build
                InventoryPanelController.CharacterName currentCharacterName = (InventoryPanelController.CharacterName)FindObjectOfType<PlayerInfo>().user.currentCharacter;
                // The owner nickname is set to the stored player name, which CharacterController
                // shows on its label and caches for death checks.
                player = FindObjectOfType<CharacterBuilder>().BuildPlayerCharacterOnServer(currentCharacterName.ToString());
                player.GetComponent<PhotonView>().owner.NickName = FindObjectOfType<PlayerInfo>().user.playerName;
                // set main camera
                MainCameraController.target = player;
                MainCameraController.cameraMode = MainCameraController.CameraMode.Play;
                // set joy stick and button listener
                characterJoystick.GetComponent<MMTouchJoystick>().JoystickValue.AddListener(player.GetComponent<CharacterController>().DoMove);
                attackButton.onClick.AddListener(player.GetComponent<CharacterController>().DoAttack);
                npcButton.onClick.AddListener(player.GetComponent<CharacterController>().DoRandomBehavior);

                FindObjectOfType<GameInterfaceController>().ShowInGame();

                UpdateAliveCountView();

                Hashtable customProperties = PhotonNetwork.player.CustomProperties;
                // Ready is reset once the character exists, so the player has to ready up again
                // for each round.
                customProperties[ImAnNpc.PLAYER_READY] = false;
                PhotonNetwork.player.SetCustomProperties(customProperties);
            }
            else // player is not ready
            {
                Hashtable customProperties = PhotonNetwork.player.CustomProperties;
                customProperties[ImAnNpc.PLAYER_READY] = false;
                // A client that did not ready up is marked not alive, so it is not counted, and it
                // watches as a spectator.
                customProperties[ImAnNpc.PLAYER_ALIVE] = false;
                PhotonNetwork.player.SetCustomProperties(customProperties);
                MainCameraController.cameraMode = MainCameraController.CameraMode.Spectator;
                if (FindObjectOfType<LobbyInterfaceController>().GetCurrentInterface() == "Main Panel") // ios match making bug... add this code
                    FindObjectOfType<MainPanelController>().Init();
            }
        }
        else // there is no 'property'
        {
            // When the ready property was never set, the client is handled the same way as a
            // player who is not ready.
            Hashtable customProperties = PhotonNetwork.player.CustomProperties;
            customProperties[ImAnNpc.PLAYER_READY] = false;
            customProperties[ImAnNpc.PLAYER_ALIVE] = false;
            PhotonNetwork.player.SetCustomProperties(customProperties);
            MainCameraController.cameraMode = MainCameraController.CameraMode.Spectator;
            if (FindObjectOfType<LobbyInterfaceController>().GetCurrentInterface() == "Main Panel") // ios match making bug... add this code
                FindObjectOfType<MainPanelController>().Init();
        }
    }

    public void UpdateAliveCountView()
    {
        // Counts from player properties, so NPCs are never included.
        alivePlayerCountView.text = "Alive : " + GetAlivePlayerCount().ToString();
    }

    public void CheckIsRoundFinished()
    {
        StartCoroutine(LateCall(() =>
        {
            // Checked one second after the call. With one or zero players alive, the round returns
            // to waitForPlayer and the timer is reset on all clients.
            if (GetAlivePlayerCount() <= 1)
            {
                SetRoundState(RoundState.waitForPlayer);
                FindObjectOfType<Timer>().RequestResetTimerAllPlayer();
                // The name is read before the panels are shown; it is null when nobody is alive,
                // which ShowWinnerPanel turns into a draw.
                string winnerPlayerName = GetWinnerPlayerName();
                // The destroy request is routed to the master client, the only client that acts on
                // it.
                photonView.RPC("RequestDestroyAllCharacterToMasterClient", PhotonTargets.MasterClient);
                // Points are only awarded in rooms visible in the lobby, which matches the "+ 100
                // point" text.
                if (PhotonNetwork.room.IsVisible)
                {
                    photonView.RPC("AddPointToWinner", PhotonTargets.All, winnerPlayerName);
                }
                photonView.RPC("ShowWinnerPanel", PhotonTargets.All, winnerPlayerName);
            }
        }));
    }

    /// <summary>
    /// when player disconnect from network while playing
    /// </summary>
    public bool CheckDisconnectPlayerDead(string deadPlayerName)
    {
        object targetPlayerName, targetPlayerState;
        // Only the first still-alive player whose stored name matches is flipped to dead. It
        // returns false when nobody matches, so a second call for the same name returns false.
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            if (p.CustomProperties.TryGetValue(ImAnNpc.PLAYER_NAME, out targetPlayerName)
                && (string)targetPlayerName == deadPlayerName
                && p.CustomProperties.TryGetValue(ImAnNpc.PLAYER_ALIVE, out targetPlayerState) // server could have null property, so we need to check
                && (bool)targetPlayerState)
            {
                Hashtable customProperties = p.CustomProperties;
                customProperties[ImAnNpc.PLAYER_ALIVE] = false;
                p.SetCustomProperties(customProperties);
                return true;
            }
        }
        return false;
    }

    public IEnumerator LateCall(Action callback)
    {
        yield return new WaitForSeconds(1f);
        callback();
    }

    [PunRPC]
    private void RequestDestroyAllCharacterToMasterClient()
    {
        // DestroyAll removes every networked object in the room, so only the master client runs
        // it.
        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.DestroyAll();
        }
    }

    private string GetWinnerPlayerName()
    {
        object p_state, p_name;

        // Returns the first alive player's name in playerList order; with exactly one survivor,
        // that is the winner.
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            if (p.CustomProperties.TryGetValue(ImAnNpc.PLAYER_ALIVE, out p_state) && (bool)p_state
                && p.CustomProperties.TryGetValue(ImAnNpc.PLAYER_NAME, out p_name))
            {
                return (string)p_name;
            }
        }
        return null;
    }

    public int GetAlivePlayerCount()
    {
        int count = 0;
        object p_state;

        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            // A missing alive property counts as dead.
            if (p.CustomProperties.TryGetValue(ImAnNpc.PLAYER_ALIVE, out p_state) && (bool)p_state)
            {
                count += 1;
            }
        }
        return count;
    }

    [PunRPC]
    public void AddPointToWinner(string winnerPlayerName)
    {
        User user = FindObjectOfType<PlayerInfo>().user;
        // Each client compares the winner with its own user, so only the winner's client adds 100
        // points and saves them through FirebaseController.
        if (user.playerName == winnerPlayerName)
        {
            user.point += 100;
            StartCoroutine(FindObjectOfType<FirebaseController>().UpdateUser(user, () => { }));
        }
    }

    [PunRPC]
    public void ShowWinnerPanel(string winnerPlayerName)
    {
        object isAlive;
        // The survivor's own alive flag is cleared as well, so nobody stays counted once the round
        // is over.
        if (PhotonNetwork.player.CustomProperties.TryGetValue(ImAnNpc.PLAYER_ALIVE, out isAlive) && (bool)isAlive) // server could have null property, so so we need to check
        {
            Hashtable customProperties = PhotonNetwork.player.CustomProperties;
            customProperties[ImAnNpc.PLAYER_ALIVE] = false;
            PhotonNetwork.player.SetCustomProperties(customProperties);
        }

        winnerPanel.gameObject.SetActive(true);
        //check if this game is draw

        if (winnerPlayerName == null || winnerPlayerName == string.Empty)
        {
            winnerPlayerName = "Draw game";
            winnerPointView.text = string.Empty;
        }
        else if (PhotonNetwork.room.IsVisible)
        {
            winnerPointView.text = "+ 100 point";
        }
        else
        {
            winnerPointView.text = string.Empty;
        }
        winnerPlayerNameView.text = winnerPlayerName;
    }

    public void CloseWinnerPanel()
    {
        winnerPanel.gameObject.SetActive(false);
    }

    public void OnGameSeButtonClicked()
    {
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        FinishRound();
        winnerPanel.gameObject.SetActive(false);
    }

    public void FinishRound()
    {
        // The camera returns to lobby mode only when the round is no longer playing.
        if (GetRoundState() != RoundState.playing)
        {
            MainCameraController.cameraMode = MainCameraController.CameraMode.Lobby;
        }

        // If the lobby is already shown, only the main panel is refreshed when it is open; from
        // any other interface, the view switches to the lobby's main panel.
        if (FindObjectOfType<GameInterfaceController>().GetCurrentInterface() == "Lobby Interface")
        {
            if (FindObjectOfType<LobbyInterfaceController>().GetCurrentInterface() == "Main Panel")
            {
                FindObjectOfType<MainPanelController>().Init(); // sync where we are 
            }
        }
        else
        {
            FindObjectOfType<GameInterfaceController>().ShowLobby();
            FindObjectOfType<LobbyInterfaceController>().ShowMain();
        }
    }

    // call this when the current character is dead
    public void DisableJoystick()
    {
        // Does nothing outside the in-game interface. Inside it, any drag in progress is ended
        // before the listeners added by StartRound are removed.
        if (FindObjectOfType<GameInterfaceController>().GetCurrentInterface() == "In Game Interface")
        {
            characterJoystick.GetComponent<MMTouchJoystick>().OnEndDrag(null);
            characterJoystick.GetComponent<MMTouchJoystick>().JoystickValue.RemoveAllListeners();
            attackButton.onClick.RemoveAllListeners();
            npcButton.onClick.RemoveAllListeners();
        }
    }

    public void ShowRewardPanel()
    {
        rewardPanel.gameObject.SetActive(true);
        rewardTitleView.text = "wait..";
        rewardPointView.text = string.Empty;
        // OK stays disabled until RewardSet shows the earned amount from AdmobManager.
        rewardOkButton.interactable = false;
    }

    public void RewardSet()
    {
        rewardTitleView.text = "Thank you for watching!!";
        rewardPointView.text = "+ " + FindObjectOfType<AdmobManager>().amount.ToString() + " Point";
        rewardOkButton.interactable = true;
    }

    public void CloseRewardPanel()
    {
        rewardPanel.gameObject.SetActive(false);
    }

    public void OnRewardOkButtonClicked()
    {
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        rewardPanel.gameObject.SetActive(false);
    }

    public void SetRoundState(RoundState roundState)
    {
        Hashtable customProperties;
        // An existing room table is updated in place; otherwise a new table holding only
        // RoundState is sent.
        if (PhotonNetwork.room.CustomProperties.ContainsKey("RoundState"))
        {
            customProperties = PhotonNetwork.room.CustomProperties;
            customProperties["RoundState"] = roundState;
        }
        else
        {
            customProperties = new Hashtable();
            customProperties.Add("RoundState", roundState);
        }

        PhotonNetwork.room.SetCustomProperties(customProperties);
    }

    public RoundState GetRoundState()
    {
        // Unboxes the room's RoundState entry, which SetRoundState stores as the enum.
        return (RoundState)PhotonNetwork.room.CustomProperties["RoundState"];
    }
}
