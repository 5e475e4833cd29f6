/*
 * Fetches the top players from the server and hands each one to UI_Handler in the order received.
 * Guests use a separate endpoint with user id "0" and no authorization header; signed-in players
 * send their own id with one.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class Leaderboard : MonoBehaviour
{
    ApiController apiHandler;
    UI_Handler uI_HandlerObject;

    private void Awake()
    {
        apiHandler = FindObjectOfType<ApiController>();
        uI_HandlerObject = FindObjectOfType<UI_Handler>();
    }

    void GetRequest()
    {
        GetLeaderboardRequest request = new GetLeaderboardRequest
        {
            UserId = Globals.IsGuestPlayer ? "0" : Globals.profileDetails.UserId
        };
        apiHandler.EndPointName = Globals.IsGuestPlayer ? "app_getGuestLeaderboard" : "app_getUserLeaderboard";
        if (!Globals.IsGuestPlayer)
            apiHandler.SetAuthorization();
        // Sent with the base request type; since the derived type adds no members, the JSON is the
        // same.
        apiHandler.SendRequest<GetPlayerProfileRequest, Response>(request, LeaderboardResponse);
    }

    void LeaderboardResponse(bool status, Response res, string message)
    {
        if (status)
        {
            if (res.Status.Equals("success"))
            {
                Debug.Log("Leaderboard!");
                JArray playersArray = res.data["topPlayers"] as JArray;
                // SetLeaderboard is called once per entry, in the server's order, with each entry
                // as a JSON object.
                foreach (JToken _playerToken in playersArray)
                {
                    JObject _playerInfo = _playerToken as JObject;
                    uI_HandlerObject.SetLeaderboard(_playerInfo);
                }
            }
            else
            {
                Debug.Log("Problem in Leaderboard!");
            }
        }
        else
        {
            uI_HandlerObject.ShowMessageBox(Globals.connectionLostMessage, false);
        }
    }

    public void GetLeaderboard()
    {
        GetRequest();
    }

}
