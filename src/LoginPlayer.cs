/*
 * Signs a player in from the username-or-email and password fields when the attached button is
 * clicked. Blank fields stop the request with a message; otherwise the values go to the login
 * endpoint. A successful response is saved as the current profile in Globals and in the local
 * database. When the server reports the account is signed in elsewhere, the typed name is handed
 * to LogoutPlayer and a yes/no box is shown; LogoutPlayer later calls SubmitLoginREQ_AfterLogout
 * to retry.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

public class LoginPlayer : MonoBehaviour
{
    [SerializeField]
    InputField userNameOrEmail, password;

    UI_Handler uI_HandlerObject;
    DatabaseManager dbHandler;
    ApiController apiHandler;

    string userNameOrEmailVal, passwordVal;

    bool IsValidEmail
    {
        get
        {
            Regex regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");
            return regex.IsMatch(userNameOrEmailVal);
        }
    }

    private void Awake()
    {
        apiHandler = FindObjectOfType<ApiController>();
        uI_HandlerObject = FindObjectOfType<UI_Handler>();
        dbHandler = FindObjectOfType<DatabaseManager>();
    }

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => { InitializeValues(); ValidateInputValues(); });
    }

    void InitializeValues()
    {
        userNameOrEmailVal = userNameOrEmail.text;
        passwordVal = password.text;
    }

    void ValidateInputValues()
    {
        if (userNameOrEmailVal.Equals(string.Empty) || passwordVal.Equals(string.Empty))
        {
            uI_HandlerObject.ShowMessageBox("Please provide all required crediantials!", false);
        }
        else
        {
            // The result is only logged; the same request is sent either way, with the text in
            // UserName.
            if (IsValidEmail)
            {
                Debug.Log("It's a Email!");
            }
            else
            {
                Debug.Log("It's a username!");
            }
            SubmitRequest();
        }
    }

    void SubmitRequest()
    {
        SubmitLoginRequest request = new SubmitLoginRequest
        {
            UserName = userNameOrEmailVal,
            Password = passwordVal,
            DeviceToken = Globals.profileDetails.DeviceToken,
            DeviceType = "Android"
        };
        apiHandler.EndPointName = "app_login";
        apiHandler.SendRequest<SubmitLoginRequest, Response>(request, LoginResponse);
    }

    void LoginResponse(bool status, Response res, string message)
    {
        if (status)
        {
            if (res.Status.Equals("success"))
            {
                SaveDetailsInDB(res);
                uI_HandlerObject.HandleUI_AfterLoggedIn();
            }
            // This check runs even after a success. In every other case, including the success
            // text, the message box below shows the server message.
            if (res.Message.Contains("already logged-in in another device"))
            {
                Globals.confirmationType = Globals.YesNo_MessageBox_Confirmation.ALREADY_LOGGED_IN;
                FindObjectOfType<LogoutPlayer>().loginPanelUsernameFieldValue = userNameOrEmailVal;
                uI_HandlerObject.ShowMessageBox(res.Message + "\nAre you sure? Yo want to logout from that device.", true);
            }
            else
            {
                uI_HandlerObject.ShowMessageBox(res.Message, false);
            }
        }
        else
        {
            uI_HandlerObject.ShowMessageBox(Globals.connectionLostMessage, false);
        }
    }

    void SaveDetailsInDB(Response res)
    {
        // Only these four values come from the response, and the new object replaces the previous
        // Globals profile.
        Globals.profileDetails = new PlayerProfile
        {
            Username = res.data["userName"].ToString(),
            UserId = res.data["userId"].ToString(),
            Email = res.data["emailId"].ToString(),
            AccessToken = res.data["accessToken"].ToString()
        };
        dbHandler.UpdateTable<PlayerProfile>(Globals.profileDetails);
    }

    public void SubmitLoginREQ_AfterLogout()
    {
        // Reuses the values from the last button click, so the retry sends the same credentials.
        SubmitRequest();
    }

}
