using UnityEngine;

using SQLite4Unity3d;

/// <summary>
/// Class <c>GameDetails</c> represents music sfx.
/// </summary>
public class GameDetails
{
    public GameDetails()
    {
        // Every row shares this one key, so the table holds at most one settings row; a new object
        // starts with this key.
        Player = "Player";
    }

    /// <summary>
    /// The primary key makes a second row with the same player name replace or clash with the
    /// first.
    /// </summary>
    [PrimaryKey]
    public string Player { get; set; }

    public bool IsMusic { get; set; }
    public bool IsSFX { get; set; }

    public override string ToString()
    {
        return string.Format("[Player : {0}, IsMusic : {1}]", Player, IsMusic);
    }
}

/// <summary>
/// Class <c>PlayerProfile</c> represents the local player's profile.
/// </summary>
public class PlayerProfile
{
    public PlayerProfile()
    {
        // As in GameDetails, every row shares this one key, so the table holds the one profile row
        // and an update replaces it whatever the user name is.
        Player = "Player";
    }

    [PrimaryKey]
    public string Player { get; set; }

    public string Username { get; set; }
    public string UserId { get; set; }
    public string Email { get; set; }
    public string AccessToken { get; set; }
    public string DeviceToken { get; set; }
    public int Coins { get; set; }
    public int Gems { get; set; }
    public int Wins { get; set; }
    public int Lose { get; set; }
    public string Rank { get; set; }
}

/// <summary>
/// Class <c>GiftDetails</c> represents gift details.
/// </summary>
public class GiftDetails
{
    public GiftDetails(string name, int counter)
    {
        GiftName = name;
        GiftCounter = counter;
    }
    public GiftDetails()
    {

    }
    /// <summary>
    /// Gift names are unique, so each gift has exactly one counter row.
    /// </summary>
    [PrimaryKey]
    public string GiftName { get; set; }
    public int GiftCounter { get; set; }
}
