/*
 * Request and response shapes exchanged with the game server as JSON through Json.NET. Property
 * names are written as JSON keys exactly as spelled, so renaming one changes what is sent.
 * Response.data holds the payload, whose nested objects and arrays arrive as Json.NET JObject and
 * JArray values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class API_Classes
{
	public API_Classes()
	{

	}
}

public class Response
{
    public string Status { get; set; }
    public string Message { get; set; }
    /// <summary>
    /// A public field, so Json.NET fills it just as it fills the properties; callers read the
    /// values under it by key.
    /// </summary>
    public Dictionary<string, object> data;
}

public class SubmitRegistrationRequest
{
    public string UserName { get; set; }
    public string Password { get; set; }
	public string DeviceType { get; set; }
	public string DeviceToken { get; set; }
}

public class SubmitLoginRequest
{
	public string UserName { get; set; }
	public string Password { get; set; }
	public string DeviceToken { get; set; }
	public string DeviceType { get; set; }
}

public class SubmitLogoutRequest
{
	public string UserNameOrEmail { get; set; }
}

public class SubmitPlayerProfileRequest
{
	public string UserId { get; set; }
    public string Coins { get; set; }
    public string Gems { get; set; }
    public string Wins { get; set; }
	public string Lose { get; set; }
}

public class GetPlayerProfileRequest
{
	public string UserId { get; set; }
}

/// <summary>
/// Adds no members, so it serializes to the same JSON as its base, a lone UserId.
/// </summary>
public class GetLeaderboardRequest : GetPlayerProfileRequest
{

}

public class GetInGameGiftsRequest : GetPlayerProfileRequest
{

}

public class SubmitInGameGiftsRequestAll
{
    public string UserId { get; set; }
    public List<GiftDetails> giftDetails;
}

public class SubmitInGameGiftsRequestSeperate
{
    public string UserId { get; set; }
    public string GiftType { get; set; }
    public int GiftCounter { get; set; }
}

public class GetAppCurrentVersionOnAppStore
{
    public string deviceType { get; set; }
}
