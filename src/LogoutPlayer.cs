/*
 * Logs a player out, either from this device or, after a login found the account signed in
 * elsewhere, from the other devices. Globals.confirmationType picks the mode: ShowAreYouSurePopUp
 * sets it to LOGOUT, and LoginPlayer sets ALREADY_LOGGED_IN and fills loginPanelUsernameFieldValue
 * before SubmitLogoutREQ runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class LogoutPlayer : MonoBehaviour
{
    UI_Handler uI_HandlerObject;
    DatabaseManager dbHandler;
    ApiController apiHandler;

    [HideInInspector]
    public string loginPanelUsernameFieldValue;

    private void Start()
    {
        apiHandler = FindObjectOfType<ApiController>();
        uI_HandlerObject = FindObjectOfType<UI_Handler>();
        dbHandler = FindObjectOfType<DatabaseManager>();
    }

    void SubmitRequest()
    {
        bool isOtherDeviceLogout = Globals.confirmationType.Equals(Globals.YesNo_MessageBox_Confirmation.ALREADY_LOGGED_IN);
        SubmitLogoutRequest request = new SubmitLogoutRequest
        {
            UserNameOrEmail = isOtherDeviceLogout ? loginPanelUsernameFieldValue : Globals.profileDetails.Username
        };
        // The other-device logout uses the name typed at login and no authorization header; a
        // normal logout uses the stored username and attaches the header.
        apiHandler.EndPointName = isOtherDeviceLogout ? "app_logoutDevices" : "app_logout";
        if (!isOtherDeviceLogout)
            apiHandler.SetAuthorization();
        apiHandler.SendRequest<SubmitLogoutRequest, Response>(request, LogoutResponse);
    }

    void LogoutResponse(bool status, Response res, string message)
    {
        if (status)
        {
            uI_HandlerObject.ShowMessageBox(res.Message, false);
            if (res.Status.Equals("success"))
            {
                dbHandler.ResetLocalDB();
                // The message text decides the follow-up: text containing "this" counts as a plain
                // logout, and anything else sends the pending login again.
                bool isSimpleLogout = res.Message.Contains("this"); 
                uI_HandlerObject.HandleUI_AfterLoggedOut(isSimpleLogout);
                if (!isSimpleLogout)
                    FindObjectOfType<LoginPlayer>().SubmitLoginREQ_AfterLogout();
            }
        }
        else
        {
            uI_HandlerObject.ShowMessageBox(Globals.connectionLostMessage, false);
        }
    }

    void SaveDetailsInDB(Response res)
    {
        // Blanks the profile and writes it back, like the profile part of ResetLocalDB but without
        // a transaction and without touching the gift counters.
        Globals.profileDetails = new PlayerProfile()
        {
            Username = string.Empty,
            UserId = string.Empty,
            Email = string.Empty,
            AccessToken = string.Empty,
            Coins = 0,
            Gems = 0,
            Wins = 0,
            Lose = 0,
            Rank = string.Empty
        };
        dbHandler.UpdateTable<PlayerProfile>(Globals.profileDetails);
    }

    public void ShowAreYouSurePopUp()
    {
        Globals.confirmationType = Globals.YesNo_MessageBox_Confirmation.LOGOUT;
        uI_HandlerObject.ShowMessageBox("Are you sure?", true);
    }

    public void SubmitLogoutREQ()
    {
        SubmitRequest();
    }

}
