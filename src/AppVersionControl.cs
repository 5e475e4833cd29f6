/*
 * Asks the server for the current app version when the attached button is clicked, always
 * reporting the device type as iPhone, and only logs the returned data.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class AppVersionControl : MonoBehaviour
{
    UI_Handler uI_HandlerObject;
    DatabaseManager dbHandler;
    ApiController apiHandler;

    string deviceTypeVal;

    // Start is called before the first frame update
    void Start()
    {
        apiHandler = FindObjectOfType<ApiController>();
        uI_HandlerObject = FindObjectOfType<UI_Handler>();
        dbHandler = FindObjectOfType<DatabaseManager>();

        // The device type is set just before each submit, so every request carries it.
        GetComponent<Button>().onClick.AddListener(() => { InitializeValues(); SubmitRequest(); });
    }

    void InitializeValues()
    {
        deviceTypeVal = "iPhone";
    }

    void SubmitRequest()
    {
        GetAppCurrentVersionOnAppStore request = new GetAppCurrentVersionOnAppStore { deviceType = deviceTypeVal };
        apiHandler.EndPointName = "get_app_version";
        // EndPointName is set right before SendRequest because ApiController reads it as the
        // request starts.
        apiHandler.SendRequest<GetAppCurrentVersionOnAppStore, Response>(request, GetAppVersionResponse);
    }

    void GetAppVersionResponse(bool status, Response res, string message)
    {
        if (status)
        {
            if (res.Status.Equals("success"))
            {
                Debug.Log("App Version :  " + JsonConvert.SerializeObject(res.data));
            }
        }
    }
}
