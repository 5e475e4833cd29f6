/*
 * Opens the game's SQLite database in the persistent data folder, first copying it from the
 * packaged app assets when no copy exists there. Generic update and read calls then run on the
 * open connection.
 */
using System.Collections;
using System.IO;
using System.Collections.Generic;
using SQLite4Unity3d;
using UnityEngine;

public class DataService
{
    public SQLiteConnection connection;

    public DataService(string DatabaseName)
    {
        string _dbPath = string.Format("{0}/{1}", Application.persistentDataPath, DatabaseName);

        if (!System.IO.File.Exists(_dbPath))
        {
            Debug.Log("Database not in Persistent path");

            // if it doesn't ->
            // Open StreamingAssets directory and load the db -> 
            //if your db is in StreamingAssets

            WWW loadDB = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DatabaseName);

            // Waits synchronously for the asset to load, so the constructor blocks the calling
            // thread until loading finishes.
            while (!loadDB.isDone) { }

            // then save to Application.persistentDataPath, unless the load failed
            if (string.IsNullOrEmpty(loadDB.error))
            {
                File.WriteAllBytes(_dbPath, loadDB.bytes);
                Debug.Log("Database written");
            }
            else
            {
                // Opening would create an empty database here, which every later start would keep,
                // so nothing is opened and the next start copies the database again.
                Debug.Log("Database not loaded: " + loadDB.error);
                loadDB.Dispose();
                return;
            }
            loadDB.Dispose();
        }
        // When the copy failed, the constructor has already returned above, so connection stays
        // null.
        connection = new SQLiteConnection(_dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
    }

    public void UpdateRecord<T>(T obj)
    {
        // Update matches the stored row by the type's primary key and does not add a row that is
        // missing.
        connection.Update(obj);
    }

    public IEnumerable<T> GetRecord<T>() where T : new()
    {
        // Returns a lazy query; the table is read only when the result is enumerated.
        return connection.Table<T>();
    }

}
