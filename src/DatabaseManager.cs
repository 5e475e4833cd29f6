/*
 * Owns the single DataService for the game database and passes typed reads and updates through to
 * it. ResetLocalDB clears the signed-in player's data both in Globals and in the stored tables.
 */
using System.Collections;
using System.Collections.Generic;
using SQLite4Unity3d;
using UnityEngine;

public class DatabaseManager : MonoBehaviour
{
    public DataService dataServiceHandler;

    // The data path may not be read while Unity constructs the component, so the service is made here.
    private void Awake()
    {
        dataServiceHandler = new DataService("2D_LudoGame.db");
    }

    public IEnumerable<T> ReadTable<T>() where T : new()
    {
        return dataServiceHandler.GetRecord<T>();
    }

    public void UpdateTable<T>(T obj) 
    {
        dataServiceHandler.UpdateRecord<T>(obj);
    }

    public void ResetLocalDB()
    {
        // The profile and gift updates share one transaction, so they are committed together.
        dataServiceHandler.connection.BeginTransaction();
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
        UpdateTable<PlayerProfile>(Globals.profileDetails);

        // Each counter is zeroed on the shared Globals object itself before it is written back, so
        // in-memory and stored values match.
        foreach (GiftDetails giftDetail in Globals.giftDetails)
        {
            giftDetail.GiftCounter = 0;
            UpdateTable<GiftDetails>(giftDetail);
        }
        dataServiceHandler.connection.Commit();
    }
}
