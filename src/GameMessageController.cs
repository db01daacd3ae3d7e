/*
 * Shows one line of game text, either until replaced or for a set number of seconds. The Send
 * methods broadcast through RPC to every client, the sender included, while ShowMessage and
 * ShowMessageOnSetTime are also called locally.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameMessageController : MonoBehaviour
{
    
    [SerializeField] private Text messageView;
    [SerializeField] private PhotonView photonView;
    private string currentMessage = string.Empty;
    private float timeLeft;
    private bool enableTimer;
    private bool limit;

    public void SendGameMessageToAllPlayer(string message)
    {
        photonView.RPC("ShowMessage", PhotonTargets.All, message);
    }
    
    public void SendGameMessageOnSetTimeToAllPlayer(string message,float time)
    {
        photonView.RPC("ShowMessageOnSetTime", PhotonTargets.All, message,time);
    }

    [PunRPC]
    public void ShowMessage(string message){
        messageView.text = message;
        // Stopping any pending timer keeps an earlier timed message from blanking this newer text
        // when its time runs out.
        if(enableTimer){
            enableTimer = false;
        }
    }

    [PunRPC]
    public void ShowMessageOnSetTime(string message,float time){
        messageView.text = message;
        timeLeft = time;
        enableTimer = true;
    }

    public void Update()
    {
        if (enableTimer == false){
            return;
        }

        timeLeft -= Time.deltaTime;
        if (timeLeft < 0)
        {
            messageView.text = string.Empty;
            enableTimer = false;
        }
    }

}
