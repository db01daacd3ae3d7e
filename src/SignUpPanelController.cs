using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SignUpPanelController : MonoBehaviour
{
    [SerializeField] private InputField playerNameInput;

    public void OnSignUpButtonClicked()
    {
        StartCoroutine(SignUpProccess());
    }

    // a free name registers the new player, a taken one is refused
    IEnumerator SignUpProccess()
    {
        FindObjectOfType<GameInterfaceController>().PlayButtonClickedSound();
        string playerName = playerNameInput.text;
        bool exist = false;
        yield return FindObjectOfType<FirebaseController>().ExistPlayerName(playerName, result => { exist = result; });

        if (exist)
        {
            FindObjectOfType<GameMessageController>().ShowMessageOnSetTime("This name is already taken.", 3f);
        }
        else
        {
            yield return FindObjectOfType<FirebaseController>().SignUpNewUser(playerName, () =>
            {
                FindObjectOfType<GameManager>().ConnectToMatchServer();
            });
        }
    }
}
