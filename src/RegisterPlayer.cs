/*
 * Registers a new account from the username, password and confirmation fields when the attached
 * button is clicked. Input is checked locally first, then sent to the registration endpoint with
 * the stored device token. The server's message is shown whether registration succeeds or not, and
 * no profile is saved here.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class RegisterPlayer : MonoBehaviour
{
    [SerializeField]
    InputField userName, password, confirmPassword;

    UI_Handler uI_HandlerObject;
    DatabaseManager dbHandler;
    ApiController apiHandler;

    string userNameVal, passwordVal, confirmPasswordVal;

    private void Start()
    {
        apiHandler = FindObjectOfType<ApiController>();
        uI_HandlerObject = FindObjectOfType<UI_Handler>();
        dbHandler = FindObjectOfType<DatabaseManager>();

        GetComponent<Button>().onClick.AddListener(() => { InitializeValues(); ValidateInputValues(); });
    }

    void InitializeValues()
    {
        userNameVal = userName.text;
        passwordVal = password.text;
        confirmPasswordVal = confirmPassword.text;
    }

    void ValidateInputValues()
    {
        // Any blank field stops the request here, before the passwords are compared.
        if (userNameVal.Equals(string.Empty) || passwordVal.Equals(string.Empty) || confirmPasswordVal.Equals(string.Empty))
        {
            uI_HandlerObject.ShowMessageBox("Please provide all required crediantials!", false);
        }
        else if (string.Compare(passwordVal, confirmPasswordVal) == 0)
        {
            SubmitRequest();
        }
        else
        {
            uI_HandlerObject.ShowMessageBox("Confirm password did not matched with the password.\nPlease check!", false);
        }
    }

    void SubmitRequest()
    {
        SubmitRegistrationRequest request = new SubmitRegistrationRequest
        {
            UserName = userNameVal,
            Password = passwordVal,
            DeviceToken = Globals.profileDetails.DeviceToken,
            DeviceType = "Android"
        };
        apiHandler.EndPointName = "app_registration";
        apiHandler.SendRequest<SubmitRegistrationRequest, Response>(request, RegistrationResponse);
    }

    void RegistrationResponse(bool status, Response res, string message)
    {
        if (status)
        {
            if (res.Status.Equals("success"))
            {
                Debug.Log("You are Registered!");
                uI_HandlerObject.HandleUI_AfterRegistered();
            }
            else
            {
                Debug.Log("Problem in Registration!");
            }
            // Runs for both outcomes; on success it follows the UI change.
            uI_HandlerObject.ShowMessageBox(res.Message, false);
        }
        else
        {
            uI_HandlerObject.ShowMessageBox(Globals.connectionLostMessage, false);
        }
    }

}
