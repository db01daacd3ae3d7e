/*
 * Drives Photon matchmaking and the room life cycle. A lobby room-list update joins a random room
 * or a hidden named one; failures fall back to random join and then to creating a room.
 * OnJoinedRoom tells a rejoin after a rewarded ad, through AdmobManager's flags, from a normal
 * join, then sets the camera mode and lobby interface. The master client also cancels the start
 * countdown when a ready player leaves.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : Photon.PunBehaviour
{
    /// <summary>
    /// Used as the game version; Photon only matches clients connecting with the same version
    /// string.
    /// </summary>
    private string _gameVersion = string.Empty;

    // 참여 방 이름
    public string roomName;

    bool isFailedJoinRoom = false;

    static Action bc;

    // connect to photon match
    public void ConnectToMatchServer()
    {
        PhotonNetwork.ConnectUsingSettings(_gameVersion);
    }

    // load room select if current channel is lobby channel
    public override void OnReceivedRoomListUpdate()
    {
        if (PhotonNetwork.insideLobby)
        {
            if (roomName == string.Empty)
            {
                PhotonNetwork.JoinRandomRoom();
            }
            else
            {
                // Hidden rooms are not picked by random join, so a named channel is reached only
                // by name. PlayerTtl of 30 seconds keeps a disconnected player's slot, letting
                // ReconnectAndRejoin return after an ad; EmptyRoomTtl keeps an empty room for the
                // same time.
                var roomOptions = new RoomOptions()
                {
                    IsVisible = false,
                    MaxPlayers = 10,
                    PlayerTtl = 30 * 1000,
                    EmptyRoomTtl = 30 * 1000
                };
                PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, TypedLobby.Default);
            }
        }
    }

    public override void OnJoinedRoom()
    {
       
        // isPlaying true means this join is the rejoin after watching or cancelling an ad, not a
        // fresh entry.
        if (FindObjectOfType<AdmobManager>().isPlaying)
        {
            // 광고 종료로 인한 재입장.(광고보고 포인트 획득)
            if (FindObjectOfType<AdmobManager>().isRewardSuccess)
            {
                // 유저의 포인트 갱신
                User user = FindObjectOfType<PlayerInfo>().user;
                // Points are added locally first; RewardSet and the flag reset wait until the
                // database write completes.
                user.point += FindObjectOfType<AdmobManager>().amount;
                StartCoroutine(FindObjectOfType<FirebaseController>().UpdateUser(user, () =>
                {
                    FindObjectOfType<RoundManager>().RewardSet();
                    FindObjectOfType<AdmobManager>().ResetRewardFlags();
                }));
            }
            // 광고 취소로 인한 재입장.(보상창만 띄우고 넘어감)
            else
            {
                FindObjectOfType<RoundManager>().CloseRewardPanel();
                FindObjectOfType<AdmobManager>().ResetRewardFlags();
            }
        }
        // 정상적인 입장.
        else
        {
            if (roomName != string.Empty && !isFailedJoinRoom)
            {
                FindObjectOfType<GameMessageController>().ShowMessageOnSetTime("Joined " + roomName + " channel succesful.", 3f);
            }
            else if (isFailedJoinRoom)
            {
                // The message needs roomName, so clearing comes after it.
                FindObjectOfType<GameMessageController>().ShowMessageOnSetTime("Failed to join " + roomName + " channel. join to random channel.", 3f);
                roomName = string.Empty;
                isFailedJoinRoom = false;
            }
            else
            {
                FindObjectOfType<GameMessageController>().ShowMessageOnSetTime("Joined channel succesful.", 3f);
            }
            roomName = string.Empty;
        }

        // IsMasterClient
        if (PhotonNetwork.isMasterClient)
        {
            FindObjectOfType<RoundManager>().SetRoundState(RoundManager.RoundState.waitForPlayer);
        }

        if (FindObjectOfType<RoundManager>().GetRoundState() == RoundManager.RoundState.playing)
        {
            // Joining mid-round puts the camera into spectator mode instead of letting the player
            // in.
            MainCameraController.cameraMode = MainCameraController.CameraMode.Spectator;
            FindObjectOfType<GameMessageController>().ShowMessageOnSetTime("The round has already started. please wait..", 3f);
        }
        else
        {
            MainCameraController.cameraMode = MainCameraController.CameraMode.Lobby;
        }

        // move interface
        FindObjectOfType<GameInterfaceController>().ShowLobby();
        FindObjectOfType<LobbyInterfaceController>().ShowMain();
    }
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // Only the master client reacts, so the reset below runs once per room.
        if (!PhotonNetwork.isMasterClient) return;

        if (FindObjectOfType<RoundManager>().GetRoundState() == RoundManager.RoundState.end) 
        {

        }
        else if(FindObjectOfType<RoundManager>().GetRoundState() == RoundManager.RoundState.playing)
        {
            // 룸에 나머지 한명이 남았으면 즉시 종료시킨다.
            FindObjectOfType<RoundManager>().CheckIsRoundFinished();
        }
        else if (FindObjectOfType<RoundManager>().GetRoundState() == RoundManager.RoundState.startCountDown)
        {
            // 게임 시작 타임 내에 플레이어 수가 부족하다면 다시 플레이어 모집!
            object data;
            if (otherPlayer.CustomProperties.TryGetValue("isPlayerReady", out data))
            {
                // If the leaver was ready and CheckPlayersReadyAndStart now returns false, the
                // countdown is cancelled; a leaver who was not ready, or lacks the property,
                // leaves it running.
                if ((bool)data == true && !FindObjectOfType<MainPanelController>().CheckPlayersReadyAndStart())
                {
                    FindObjectOfType<RoundManager>().SetRoundState(RoundManager.RoundState.waitForPlayer);
                    FindObjectOfType<Timer>().RequestResetTimerAllPlayer();
                    FindObjectOfType<GameMessageController>().SendGameMessageOnSetTimeToAllPlayer("Canceled start game by another player", 3f);
                    // Every remaining player's ready and alive flags are cleared so they must
                    // ready up again.
                    foreach (PhotonPlayer p in PhotonNetwork.playerList)
                    {
                        ExitGames.Client.Photon.Hashtable playerProperties = p.CustomProperties;
                        playerProperties["isPlayerReady"] = false;
                        playerProperties["playerAlive"] = false;
                        p.SetCustomProperties(playerProperties);
                    }
                    FindObjectOfType<MainPanelController>().RequestAbleButtonToAllPlayer();
                }
            }
        }
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        isFailedJoinRoom = true;
        // The flag lets OnJoinedRoom report the failure once the random room is joined.
        PhotonNetwork.JoinRandomRoom();
    }

    // 방이 없을 경우 방을 만듭니다.
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        var roomOptions = new RoomOptions() { IsVisible = true, MaxPlayers = 10, PlayerTtl = 30 * 1000, EmptyRoomTtl = 30 * 1000 };
        // A null name lets the server assign one; the room is visible so later random joins can
        // find it.
        PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        FindObjectOfType<GameInterfaceController>().ShowError("Failed to connect to server.");
    }

    public override void OnConnectionFail(DisconnectCause cause)
    {
        FindObjectOfType<GameInterfaceController>().ShowError("Failed to connect to server.");
    }

    #region 광고보기로 인한 POST PROCESS
    public override void OnDisconnectedFromPhoton()
    {
        // The disconnect requested in OnBtnViewAdClicked ends here; any other disconnect while
        // isPlaying also shows the ad.
        if(FindObjectOfType<AdmobManager>().isPlaying)
            FindObjectOfType<AdmobManager>().ShowAd();
    }
    #endregion
}
