/*
 * Runs the character shop: it reads the local user's data, then labels each child character entry
 * as buy, select or selected and attaches the matching click handler. Buying or selecting changes
 * the in-memory user, saves it through FirebaseController.UpdateUser, and rebuilds all buttons in
 * the save callback. SetUserInfo must run before InitSelectButtons, because it loads the user that
 * every other method works on.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryPanelController : MonoBehaviour
{
    [SerializeField] private Text playerNameView;
    [SerializeField] private Text pointView;
    [SerializeField] private Button mainButton;
    private User user;

    /// <summary>
    /// Values are compared with user.currentCharacter as ints, so their order fixes the stored
    /// numbers: Ita is 0, Skye 1, Messi 2, Ecla 3.
    /// </summary>
    public enum CharacterName
    {
        Ita,
        Skye,
        Messi,
        Ecla
    };

    public void SetUserInfo()
    {
        user = FindObjectOfType<PlayerInfo>().user;
        playerNameView.text = user.playerName.ToString();
        pointView.text = user.point.ToString();
    }

    public void InitSelectButtons()
    {
        CharacterViewController[] characterViewObjects = this.GetComponentsInChildren<CharacterViewController>();

        for (int i = 0; i < characterViewObjects.Length; i++)
        {
            CharacterViewController characterView = characterViewObjects[i];
            characterView.selectButton.interactable = true;
            // InitSelectButtons runs again after every save, so old listeners are removed first;
            // otherwise one click would fire a handler for each earlier refresh.
            characterView.selectButton.onClick.RemoveAllListeners();
            if (user.hasCharacters.Exists(item => item == characterView.Name))
            {
                SetSelectButtonSelectState(characterView);
            }
            else
            {
                SetSelectButtonBuyState(characterView);
            }

            // Checked after the owned/buy choice, so the current character keeps its select
            // handler but shows "selected" and cannot be clicked.
            if (user.currentCharacter == (int) characterView.Name)
            {
                SetSelectButtonSelectedState(characterView);
            }
        }
    }

    public void SetSelectButtonSelectedState(CharacterViewController characterView)
    {
        characterView.selectButton.GetComponentInChildren<Text>().text = "selected";
        characterView.selectButton.interactable = false;
    }

    public void SetSelectButtonSelectState(CharacterViewController characterView)
    {

        characterView.selectButton.GetComponentInChildren<Text>().text = "select";
        ColorBlock cs = characterView.selectButton.colors;
        cs.normalColor = new Color(0.227f, 0.315f, 0.811f, 0.5f);
        characterView.selectButton.colors = cs;
        characterView.selectButton.onClick.AddListener(() =>
        {
            FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
            // The clicked button is hidden and the main button disabled while the save runs; both
            // come back only inside the UpdateUser callback.
            characterView.selectButton.gameObject.SetActive(false);
            mainButton.interactable = false;
            user.currentCharacter = (int) characterView.Name;
            StartCoroutine(FindObjectOfType<FirebaseController>().UpdateUser(user, () =>
            {
                InitSelectButtons();
                characterView.selectButton.gameObject.SetActive(true);
                mainButton.interactable = true;
            }));
        });
    }

    public void SetSelectButtonBuyState(CharacterViewController characterView)
    {

        // Example: a price of 300 gives the label "300 Point".
        characterView.selectButton.GetComponentInChildren<Text>().text = characterView.Price + " Point";
        ColorBlock cs = characterView.selectButton.colors;
        cs.normalColor = new Color(1f, 0.193f, 0.235f, 0.5f);
        characterView.selectButton.colors = cs;
        characterView.selectButton.onClick.AddListener(() =>
        {
            characterView.selectButton.gameObject.SetActive(false);
            mainButton.interactable = false;
            FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
            // Example: 500 points and a price of 300 leave 200, the character is added to
            // hasCharacters, and it becomes current only if currentCharacter is still -1.
            if (user.point >= characterView.Price)
            {
                user.point = user.point - characterView.Price;
                user.hasCharacters.Add(characterView.Name);
                if (user.currentCharacter == -1)
                {
                    user.currentCharacter = (int) characterView.Name;
                }

                StartCoroutine(FindObjectOfType<FirebaseController>().UpdateUser(user, () =>
                {
                    InitSelectButtons();
                    characterView.selectButton.gameObject.SetActive(true);
                    mainButton.interactable = true;
                    pointView.text = user.point.ToString();
                }));
            }
            else
            {
                // With too few points nothing changes, and both buttons are restored at once
                // without a save.
                characterView.selectButton.gameObject.SetActive(true);
                mainButton.interactable = true;
            }
        });
    }

    public void OnGoToMainButtonClicked()
    {
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        FindObjectOfType<LobbyInterfaceController>().ShowMain();
    }
}
