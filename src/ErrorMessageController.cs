/*
 * Shows an error text and, when OK is pressed, ends the app by killing the current process.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorMessageController : MonoBehaviour
{
    [SerializeField] Text errorMessageView;

    public void ShowErrorMessage(string message)
    {
        errorMessageView.text = message;
    }

    public void OnOkButtonClicked()
    {
        System.Diagnostics.Process.GetCurrentProcess().Kill();
        Application.Quit();
    }
}
