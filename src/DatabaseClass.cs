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
