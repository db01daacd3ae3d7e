/*
 * Sends quick emoji chat to everyone in the room: each of five buttons fires an RPC carrying the
 * emoji's number and the sender's player name, and every client, the sender included, spawns a
 * short-lived bubble from that data. A click also activates chatButtonDisablePanel, which a
 * coroutine turns off again after 1.5 seconds, and Update keeps the scroll view pinned to its
 * newest end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatPanelController : MonoBehaviour
{
    /// <summary>
    /// The explicit numbers are what travels over the network; AddItem switches on the same values,
    /// so sender and receiver must share this numbering.
    /// </summary>
    private enum Emojies{laughing =0,cool=1,dislike=2,angel=3,tongue=4};
    
    [SerializeField] private Button laughingButton;
    [SerializeField] private Button coolButton;
    [SerializeField] private Button dislikeButton;
    [SerializeField] private Button angelButton;
    [SerializeField] private Button tongueButton;
    [SerializeField] private GameObject emojiContent;
    [SerializeField] private GameObject chatLayout;
    [SerializeField] private GameObject chatButtonDisablePanel;
    [SerializeField] private ScrollRect scrollrect;
    [SerializeField] private PhotonView photonView;
    public Image laughingImage;
    public Image coolImage;
    public Image dislikeImage;
    public Image angelImage;
    public Image tongueImage;

    void Start()
    {
        laughingButton.onClick.AddListener(()=>{OnclickEmojiButton((int)Emojies.laughing);});
        coolButton.onClick.AddListener(()=>{OnclickEmojiButton((int)Emojies.cool);});
        dislikeButton.onClick.AddListener(()=>{OnclickEmojiButton((int)Emojies.dislike);});
        angelButton.onClick.AddListener(()=>{OnclickEmojiButton((int)Emojies.angel);});
        tongueButton.onClick.AddListener(()=>{OnclickEmojiButton((int)Emojies.tongue);});
        chatButtonDisablePanel.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // A vertical normalized position of 0 is the bottom of a ScrollRect, so resetting it every
        // frame keeps newly added bubbles in view.
        if(scrollrect.verticalNormalizedPosition != 0){
            scrollrect.verticalNormalizedPosition = 0;
        }
    }

    private IEnumerator LateCall()
    {

        yield return new WaitForSeconds(1.5f);

        chatButtonDisablePanel.gameObject.SetActive(false);
    }

    private void OnclickEmojiButton(int emoji)
    {
        chatButtonDisablePanel.gameObject.SetActive(true);
        StartCoroutine(LateCall());
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        // PhotonTargets.All includes this client, so the sender's own bubble also appears through
        // AddItem rather than being added directly.
        photonView.RPC("AddItem",PhotonTargets.All,emoji,FindObjectOfType<PlayerInfo>().user.playerName);
    }

    [PunRPC] 
    void AddItem(int emoji,string sendPlayName)
    {  
        Image emojiImage;
        switch(emoji){
            case (int)Emojies.laughing:
                emojiImage = laughingImage;
                break;
            case (int)Emojies.cool:
                emojiImage = coolImage;
                break;
            case (int)Emojies.dislike:
                emojiImage = dislikeImage;
                break;
            case (int)Emojies.angel:
                emojiImage = angelImage;
                break;
            case (int)Emojies.tongue:
                emojiImage = tongueImage;
                break;
            default:
                emojiImage = null;
                break;
        }
        // SetParent keeps the world transform by default, so scale and local position are reset
        // afterwards to fit the new object into the layout.
        GameObject obj = Instantiate(chatLayout); 
        obj.transform.SetParent(emojiContent.transform);
        obj.transform.localScale = new Vector3(1f,1f,1f);
        obj.transform.localPosition = Vector3.zero;
    

        obj.transform.Find("Image").gameObject.GetComponent<Image>().sprite = emojiImage.sprite;
        obj.GetComponentInChildren<Image>().gameObject.transform.localScale = new Vector3(1f,1f,1f);
        obj.GetComponentInChildren<Text>().text = sendPlayName;

        // Each bubble is destroyed two seconds after it is spawned, separately from the 1.5-second
        // button panel timing.
        Destroy(obj,2f);
    }

    
}
