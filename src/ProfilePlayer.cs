/*
 * Saves the player's game profile to the server or fetches it, in both cases skipped for guest
 * players, through an ApiController found in the scene. Both requests share one callback, which
 * tells a fetch reply from a save reply only by its message text. Awake must run before either
 * public method, since it looks up both collaborators.
 */
using System;
using UnityEngine;

public class ProfilePlayer : MonoBehaviour
{
    #region V a r i a b l e s
    ApiController apiHandler;
    UI_Handler ui_HandlerRef;
    #endregion

    #region U n i t y  F u n c t i o n s
    private void Awake()
    {
        apiHandler = FindObjectOfType<ApiController>();
        ui_HandlerRef = FindObjectOfType<UI_Handler>();
    }

    #endregion

    #region C u s t o m  F u n c t i o n s
    void SubmitRequest()
    {
        SubmitPlayerProfileRequest req = new SubmitPlayerProfileRequest();

        req.UserId = Globals.profileDetails.UserId;
        // Counts travel as strings, so Wins of 5 is sent as "5".
        req.Wins = Globals.profileDetails.Wins.ToString();
        req.Coins =Globals.profileDetails.Coins.ToString();
        req.Gems = Globals.profileDetails.Gems.ToString();
        req.Lose = Globals.profileDetails.Lose.ToString();


        // The endpoint is set on the shared controller before SetAuthorization and SendRequest, so
        // each request names its endpoint first.
        apiHandler.EndPointName = "app_updateGameProfile";
        apiHandler.SetAuthorization();
        apiHandler.SendRequest<SubmitPlayerProfileRequest, Response>(req, ProfielResponse);
    }

    void GetRequest()
    {
        GetPlayerProfileRequest req = new GetPlayerProfileRequest();

        req.UserId = Globals.profileDetails.UserId;
        
        apiHandler.EndPointName = "app_getGameProfile";
        apiHandler.SetAuthorization();
        apiHandler.SendRequest<GetPlayerProfileRequest, Response>(req, ProfielResponse);
    }

    void ProfielResponse(bool status, Response res, string message)
    {
        if (status)
        {
            // The reply is only read when the request itself succeeded.
            if (res.Status.Equals("success"))
            {
                // A successful reply without "Game profile" in its message is taken as a save
                // confirmation and only logged.
                if (res.Message.Contains("Game profile"))
                {                
                    ui_HandlerRef.HandleUI_AfterGetProfile(res.data);
                }
                else
                Debug.Log("Prodile Saved!");
            }
            else
            {
                Debug.Log("No Data at server!");
            }
        }
        else
            Debug.Log(Globals.connectionLostMessage);
    }
    #endregion

    #region P u b l i c  F u n c t i o n s

    public void SubmitPlayerProfile()
    {
        if (!Globals.IsGuestPlayer)
        {
            SubmitRequest();
        }
    }

    public void GetPlayerProfile()
    {
        if (!Globals.IsGuestPlayer)
        {
            GetRequest();
        }
    }

    #endregion

}
