/*
 * Applies and stores the music and sound-effect settings: SetMusic and SetSFX write the flag into
 * Globals.gameDetails and save it through DatabaseManager, and SetMusic then starts or pauses the
 * attached AudioSource through ToggleMusic. SetSFX only updates the setting, and nothing here
 * plays effects.
 */
using UnityEngine;

/// <summary>
/// This script is attached to the bg music object and play that sound
/// Become aware of not to destroy the object or not to make the object DDOL
/// </summary>

public class SoundHandler : MonoBehaviour
{
    // references to the database manager and the attached audio source
    private DatabaseManager databaseManagerRef;
    AudioSource audioSourceComponent;

    // while the script is being Awake initializes data related to atatched components 
    void Awake()
    {
        audioSourceComponent = GetComponent<AudioSource>();
        databaseManagerRef = FindObjectOfType<DatabaseManager>();
    }

    public void SetMusic(bool isPlay)
    {
        Globals.gameDetails.IsMusic = isPlay;

        // while the flow update the game details data, we have to store those data into the local data base as a table
        databaseManagerRef.UpdateTable(Globals.gameDetails);

        ToggleMusic();
    }

    public void SetSFX(bool isPlay)
    {
        Globals.gameDetails.IsSFX = isPlay;
        databaseManagerRef.UpdateTable(Globals.gameDetails);
    }

    public void ToggleMusic()
    {
        // With no game details loaded, music stays paused, and Pause rather than Stop lets Play
        // resume from the same point.
        if (Globals.gameDetails != null && Globals.gameDetails.IsMusic)
        {
            audioSourceComponent.Play();
        }
        else
            audioSourceComponent.Pause();
    }
}
