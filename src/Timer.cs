/*
 * Runs a countdown shared through room custom properties. SetTimer stores the server start time, a
 * duration in seconds and the action to run, and each client copies these into fields when the
 * property-change callback delivers them. Every client's Update then derives the seconds left from
 * Photon's server time and shows them; at zero it clears the timer, and only the master client
 * carries out the action. A start time and duration of 0 mean no timer, which is what ResetTimer
 * writes.
 */
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Timer : Photon.PunBehaviour
{
    public enum ExcuteFunctionNames{startRound, roundCountDown};
    
    private int storedStartTime;
    private int storedDuration;
    /// <summary>
    /// Also selects how ShowTime formats the remaining time.
    /// </summary>
    private ExcuteFunctionNames excuteFunctionName;

    [SerializeField] private PhotonView photonView;
    [SerializeField] private Text timerView;
    [SerializeField] private Text roundLeftTimeView;
    [SerializeField] private GameMessageController gameMessageController;
    

    public void SetTimer(int duration, ExcuteFunctionNames excuteFunctionName)
    {
        // Milliseconds on Photon's shared server clock, so every client measures from the same
        // start.
        int startTime = PhotonNetwork.ServerTimestamp;

        Hashtable props = PhotonNetwork.room.CustomProperties;
        props["startTime"] = startTime;
        props["duration"] = duration;
        props["excuteFunctionName"] = excuteFunctionName;
        // The stored fields are filled from the property-change callback, not here.
        PhotonNetwork.room.SetCustomProperties(props);
    }

    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged.ContainsKey("startTime") && propertiesThatChanged.ContainsKey("duration"))
        {
            // Skipping the all-zero payload written by ResetTimer avoids casting its null action;
            // such a payload leaves the stored fields unchanged.
            if ((int) propertiesThatChanged["startTime"] != 0 || (int) propertiesThatChanged["duration"] != 0)
            {
                storedStartTime = (int) propertiesThatChanged["startTime"];
                storedDuration = (int) propertiesThatChanged["duration"];
                excuteFunctionName = (ExcuteFunctionNames) propertiesThatChanged["excuteFunctionName"];
            }
        }
    }

    // for purely clientside timer interpolation
    public void Update()
    {
        if (storedDuration != 0 && storedStartTime != 0)
        {
            // Example: a duration of 10 and a start 3,500 ms ago give 3 whole elapsed seconds and
            // 7 left, because integer division drops the fraction.
            int elapseTime = (PhotonNetwork.ServerTimestamp - storedStartTime) / 1000;
            int timeLeft = storedDuration - elapseTime;

            ShowTime(timeLeft);

            if (timeLeft <= 0)
            {
                // Resetting first zeroes the fields, so the action fires once instead of on every
                // later frame.
                ResetTimer();
                ExcuteFunctionAtTimeOver(excuteFunctionName);
            }
        }
    }

    private void ShowTime(int time)
    {
        if (time <= 0)
        {
            gameMessageController.ShowMessage(string.Empty);
            timerView.text = string.Empty;
            return;
        }

        switch (excuteFunctionName)
        {
            case ExcuteFunctionNames.startRound:
                gameMessageController.ShowMessage("Match startest in..");
                timerView.text = time.ToString();
                break;

            case ExcuteFunctionNames.roundCountDown:
                // Example: 125 seconds become 2 and 5, padded to "02 : 05".
                int minute = time / 60;
                int second = time % 60;
                string minuteStr = minute.ToString();
                string secondStr = second.ToString();
                if (minuteStr.Length == 1)
                {
                    minuteStr = "0" + minuteStr;
                }

                if (secondStr.Length == 1)
                {
                    secondStr = "0" + secondStr;
                }

                roundLeftTimeView.text = minuteStr + " : " + secondStr;

                // In the last minute the seconds also appear in timerView, together with a "Left
                // time" message.
                if (time < 60)
                {
                    gameMessageController.ShowMessage("Left time");
                    timerView.text = time.ToString();
                }

                break;
        }
    }

    public void ExcuteFunctionAtTimeOver(ExcuteFunctionNames excuteFunctionName)
    {
        // Every client reaches this at time-out, but only the master client acts, so the round
        // logic runs once.
        if (PhotonNetwork.isMasterClient == false)
        {
            return;
        }

        switch (excuteFunctionName)
        {
            case ExcuteFunctionNames.startRound:
                FindObjectOfType<RoundManager>().RequestStartRoundToAllPlayer();
                if (PhotonNetwork.player.CustomProperties.TryGetValue("playerAlive", out object playerAlive))
                {
                    // These messages depend on the master's own playerAlive flag; the fallback
                    // message is shown only on the master's screen for 3 seconds, not sent by RPC.
                    if ((bool) playerAlive == true)
                    {
                        gameMessageController.SendGameMessageToAllPlayer(string.Empty);
                    }
                    else
                    {
                        gameMessageController.ShowMessageOnSetTime("The round has already started. please wait..",3);
                    }
                }
                else
                {
                    gameMessageController.ShowMessageOnSetTime("The round has already started. please wait..",3);
                }

                break;
            case ExcuteFunctionNames.roundCountDown:
                foreach (PhotonPlayer player in PhotonNetwork.playerList)
                {
                    // At time-out, every player that has a playerAlive property is marked not
                    // alive before RoundManager checks whether the round is finished.
                    if (player.CustomProperties.TryGetValue("playerAlive", out object _))
                    {
                        player.SetCustomProperties(new Hashtable() { { "playerAlive", false } });
                    }
                }

                FindObjectOfType<RoundManager>().CheckIsRoundFinished();
                break;
        }
    }

    [PunRPC]
    public void ResetTimer()
    {
        storedDuration = 0;
        storedStartTime = 0;

        Hashtable props = PhotonNetwork.room.CustomProperties;
        props["startTime"] = 0;
        props["duration"] = 0;
        props["excuteFunctionName"] = null;
        PhotonNetwork.room.SetCustomProperties(props);
        ShowTime(0);
    }

    public void RequestResetTimerAllPlayer()
    {
        // Runs ResetTimer on all clients, this one included, so each clears its own fields and
        // display.
        photonView.RPC("ResetTimer", PhotonTargets.All);
    }
}
