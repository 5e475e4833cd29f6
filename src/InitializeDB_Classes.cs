/*
 * Loads the stored player profile, audio settings and gift list from the database into Globals
 * when the component starts. Start finds the scene's DatabaseManager, then Initialize reads each
 * table and copies the first profile and settings rows into new objects.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;
using SQLite4Unity3d;

/// <summary>
/// Class <c>InitializeDB_Classes</c> is intialize players details and music,sfx setting.
/// </summary>
public class InitializeDB_Classes : MonoBehaviour
{
    private DatabaseManager DB_handler;

    private void Start()
    {
        // To intialize database
        DB_handler = FindObjectOfType<DatabaseManager>();
        Initialize();
    }

    /// <summary>
    /// Initialize players profile details,gamesetting and gift details from database.
    /// </summary>
    private void Initialize()
    {
        // Expects at least one stored profile row; index 0 of an empty list throws
        // ArgumentOutOfRangeException, and the same holds for the settings read below.
        List<PlayerProfile> playerProfile = DB_handler.ReadTable<PlayerProfile>().ToList();
        // Player is not copied, but the constructor sets it to the shared key anyway.
        Globals.profileDetails = new PlayerProfile
        {
            Username = playerProfile[0].Username,
            UserId = playerProfile[0].UserId,
            Email = playerProfile[0].Email,
            AccessToken = playerProfile[0].AccessToken,
            DeviceToken = playerProfile[0].DeviceToken,
            Coins = playerProfile[0].Coins,
            Gems = playerProfile[0].Gems,
            Wins = playerProfile[0].Wins,
            Rank = playerProfile[0].Rank,
            Lose = playerProfile[0].Lose         
        };

        List<GameDetails> gameDetails = DB_handler.ReadTable<GameDetails>().ToList();
        Globals.gameDetails = new GameDetails
        {
            IsMusic = gameDetails[0].IsMusic,
            IsSFX = gameDetails[0].IsSFX
        };

        List<GiftDetails> giftDetails = DB_handler.ReadTable<GiftDetails>().ToList();
        // Globals gets its own list, though its GiftDetails objects are the same instances just
        // read.
        Globals.giftDetails = new List<GiftDetails>(giftDetails);
    }
}
