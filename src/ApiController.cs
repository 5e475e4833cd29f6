/*
 * Sends one JSON request to the game server per call and reports back through a callback of
 * (success, parsed response, message). The caller sets EndPointName, and optionally calls
 * SetAuthorization, immediately before SendRequest; both are read as the coroutine starts. The
 * authorization header is used for one request and then cleared. A loading panel on UI_Handler
 * covers every request and is hidden on each exit path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ApiController : MonoBehaviour
{
    /// <summary>
    /// The base address comes from the API_URL environment variable when it is set; the endpoint
    /// name is appended to it with no separator.
    /// </summary>
    private static readonly string _postUrl = System.Environment.GetEnvironmentVariable("API_URL") ?? "http://203.0.113.10//api/v1.0/";

    public string EndPointName { get; set; }

    Dictionary<string, string> authorization = new Dictionary<string, string>();

    UI_Handler uI_HadlerObject;

    private void Start()
    {
        uI_HadlerObject = FindObjectOfType<UI_Handler>();
    }

    public void SetAuthorization()
    {
        authorization = new Dictionary<string, string>()
        {
            { "Authorization", Globals.profileDetails.AccessToken }
        };
    }

    /// <summary>
    /// StartCoroutine runs the body up to its first yield at once. The URL and header are therefore
    /// fixed by the time this returns, even if another caller then changes EndPointName.
    /// </summary>
    public void SendRequest<T1, T2>(T1 request, System.Action<bool, T2, string> callBack)
    {
        StartCoroutine(StartRequestCoroutine(request, callBack));
    }

    IEnumerator StartRequestCoroutine<T1, T2>(T1 request, System.Action<bool, T2, string> callBack)
    {
        if (uI_HadlerObject != null)
        {
            uI_HadlerObject.EnableLoadingPanel();
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            callBack.Invoke(false, default(T2), "Please check your Internet connection.");
            if (uI_HadlerObject != null)
            {
                uI_HadlerObject.DisableLoadingPanel();
            }
            yield break;
        }
        string jsonData = JsonConvert.SerializeObject(request);
        WWW wwwRequest = null;
        WWWForm formData = new WWWForm();
        // The whole request travels as one form field named JSON, and passing form data makes WWW
        // send a POST.
        formData.AddField("JSON", jsonData);
        Debug.Log(" =================================== ");
        Debug.Log(" POSTED TO : " + EndPointName);
        Debug.Log(" =================================== ");
        if (authorization.ContainsKey("Authorization"))
        {
            Debug.Log("Authorization :: header attached");
            wwwRequest = new WWW(_postUrl + EndPointName, formData.data, authorization);
            // Cleared after one use, so each authenticated request needs its own SetAuthorization
            // call.
            authorization.Clear();
        }
        else
            wwwRequest = new WWW(_postUrl + EndPointName, formData.data);
        yield return wwwRequest;

        if (string.IsNullOrEmpty(wwwRequest.error))
        {
            Debug.Log(" RESPONSE FROM : " + EndPointName);
            T2 response = default(T2);
            string parseError = string.Empty;
            try
            {
                response = JsonConvert.DeserializeObject<T2>(wwwRequest.text);
            }
            catch (JsonException e)
            {
                parseError = e.Message;
            }
            Debug.Log(" RES : " + response);
            // Success means the body parsed to a non-null T2. On a parse failure the message is
            // the Json.NET error; otherwise it is empty.
            callBack.Invoke(response != null, response, parseError);
        }
        else
        {
            Debug.Log(wwwRequest.error);
            // The callback runs before the 401 handling below. Callers see the failure first, then
            // the local data is wiped and the logged-out UI is shown.
            callBack.Invoke(false, default(T2), wwwRequest.error);
            if (wwwRequest.error.Contains("401 Unauthorized"))
            {
                FindObjectOfType<DatabaseManager>().ResetLocalDB();
                FindObjectOfType<UI_Handler>().HandleUI_AfterLoggedOut(true);
                FindObjectOfType<UI_Handler>().ShowMessageBox("Please Sign-In to play!", false);
                
            }
        }
        wwwRequest.Dispose();
        if (uI_HadlerObject != null)
        {
            uI_HadlerObject.DisableLoadingPanel();
        }
    }
}
