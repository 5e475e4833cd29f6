/*
 * Syncs the player's in-game gift counters with the server in three ways: sending all counters at
 * once, sending one counter by gift type, or fetching them all. Every call is skipped for guest
 * players. All three requests send the stored user id with an authorization header and share one
 * response handler, which tells them apart by the server's message text. Fetched gift data is
 * handed to UI_Handler for display.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class InGameGifts : MonoBehaviour
{
    ApiController apiHandler;
    UI_Handler ui_HandlerRef;

    private void Awake()
    {
        apiHandler = FindObjectOfType<ApiController>();
        ui_HandlerRef = FindObjectOfType<UI_Handler>();
    }

    void SubmitRequestAll()
    {
        SubmitInGameGiftsRequestAll request = new SubmitInGameGiftsRequestAll
        {
            UserId = Globals.profileDetails.UserId,
            giftDetails = Globals.giftDetails
        };
        apiHandler.EndPointName = "app_updateMulGiftCounter";
        apiHandler.SetAuthorization();
        apiHandler.SendRequest<SubmitInGameGiftsRequestAll, Response>(request, InGameGiftResponse);
    }

    void SubmitRequestSeperate(GiftHandler.Gifts giftToUpdate)
    {
        SubmitInGameGiftsRequestSeperate request = new SubmitInGameGiftsRequestSeperate
        {
            UserId = Globals.profileDetails.UserId,
            GiftType = giftToUpdate.ToString(),
            GiftCounter = Globals.giftDetails.Find(x => x.GiftName.Equals(giftToUpdate.ToString())).GiftCounter
        };
        apiHandler.EndPointName = "app_updateGiftCounter";
        // Set right before each send because ApiController drops the header after one request.
        apiHandler.SetAuthorization();
        apiHandler.SendRequest<SubmitInGameGiftsRequestSeperate, Response>(request, InGameGiftResponse);
    }

    void GetRequest()
    {
        GetInGameGiftsRequest request = new GetInGameGiftsRequest
        {
            UserId = Globals.profileDetails.UserId
        };
        apiHandler.EndPointName = "app_getGiftData";
        apiHandler.SetAuthorization();
        apiHandler.SendRequest<GetInGameGiftsRequest, Response>(request, InGameGiftResponse);
    }

    void InGameGiftResponse(bool status, Response res, string message)
    {
        if (status)
        {
            if (res.Status.Equals("success"))
            {
                // All three requests arrive here, so the branch taken depends on which phrase the
                // message contains. A success with any other text does nothing.
                if (res.Message.Contains("Gift Data"))
                {
                    // giftDetails comes back as a Json.NET array inside the data dictionary, hence
                    // the JArray cast.
                    ui_HandlerRef.HandleUI_AfterGetInGameGifts(res.data["giftDetails"] as JArray);
                }
                else if (res.Message.Contains("Gift details updates."))
                {
                    Debug.Log("GIFT Updated..... ");
                }
                else if (res.Message.Contains("All Gift details are updated."))
                {
                    Debug.Log("All GIFT Updated..... ");
                }
            }
            else
            {
                Debug.Log("No Data at server!");
            }
        }
        else
        {
            Debug.Log(Globals.connectionLostMessage);
        }
    }

    public void SubmitInGameGift()
    {
        if (!Globals.IsGuestPlayer)
            SubmitRequestAll();
    }

    public void SubmitInGameGift(GiftHandler.Gifts giftToUpdate)
    {
        if (!Globals.IsGuestPlayer)
            SubmitRequestSeperate(giftToUpdate);
    }

    public void GetInGameGifts()
    {
        if (!Globals.IsGuestPlayer)
            GetRequest();
    }
}
