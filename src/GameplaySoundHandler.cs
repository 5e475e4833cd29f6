/*
 * Plays one-shot sound effects while the SFX setting is on. Each call spawns a prefab carrying an
 * AudioSource and an AudioClipHandler, picks a clip from audioclipSet and a lifetime for the
 * requested enum value, then lets the handler play the clip and destroy the object. Clips are
 * chosen by fixed array index, so the order of audioclipSet must match the indices used below.
 */
using UnityEngine;

public class GameplaySoundHandler : MonoBehaviour
{
    /// <summary>
    /// Indices 0 to 8 are read, so the array needs at least nine clips; both power-up sounds use
    /// index 2 and WHEN_MY_TURN uses index 3.
    /// </summary>
    public AudioClip[] audioclipSet;
    public GameObject audioClipObjectPrefab;

    AudioSource audioSourceComponent;
    AudioClipHandler audioClipHandlerRef;
    /// <summary>
    /// These fields hold only the most recently spawned object; each call overwrites them.
    /// </summary>
    GameObject audioClipObject;

    public void PlayAudioClip(Globals.AudioClips audioClipName)
    {
        // With SFX off, nothing is spawned and the call does nothing.
        if (Globals.gameDetails.IsSFX)
        {
            audioClipObject = Instantiate(audioClipObjectPrefab);

            if (audioClipObject != null)
            {
                audioSourceComponent = audioClipObject.GetComponent<AudioSource>();
                audioClipHandlerRef = audioClipObject.GetComponent<AudioClipHandler>();

                if (audioClipName.Equals(Globals.AudioClips.CHIP_MOVEMENT))
                {
                    audioSourceComponent.clip = audioclipSet[0];
                    // clipLength is a fixed lifetime rather than the clip's real length; the
                    // object is destroyed after it, which stops the sound if the clip runs longer.
                    audioClipHandlerRef.clipLength = 0.3f;
                }
                else if (audioClipName.Equals(Globals.AudioClips.DICE_ROLL))
                {
                    audioSourceComponent.clip = audioclipSet[1];
                    audioClipHandlerRef.clipLength = 0.65f;
                }
                else if (audioClipName.Equals(Globals.AudioClips.USE_DOUBLE_SIX_POWERUP))
                {
                    audioSourceComponent.clip = audioclipSet[2];
                    audioClipHandlerRef.clipLength = 1.0f;
                }
                else if (audioClipName.Equals(Globals.AudioClips.USE_EXTRA_TURN_POWERUP))
                {
                    // Shares index 2 with the double-six power-up, so both power-ups play the same
                    // sound.
                    audioSourceComponent.clip = audioclipSet[2];
                    audioClipHandlerRef.clipLength = 1.0f;
                }
                else if (audioClipName.Equals(Globals.AudioClips.GO_TO_JAIL))
                {
                    audioSourceComponent.clip = audioclipSet[4];
                    audioClipHandlerRef.clipLength = 4.0f;
                }
                else if (audioClipName.Equals(Globals.AudioClips.FREE_FROM_JAIL))
                {
                    audioSourceComponent.clip = audioclipSet[5];
                    audioClipHandlerRef.clipLength = 0.5f;
                }
                else if (audioClipName.Equals(Globals.AudioClips.WIN))
                {
                    audioSourceComponent.clip = audioclipSet[6];
                    audioClipHandlerRef.clipLength = 4.0f;
                }
                else if (audioClipName.Equals(Globals.AudioClips.LOSE))
                {
                    audioSourceComponent.clip = audioclipSet[7];
                    audioClipHandlerRef.clipLength = 2.0f;
                }
                else if (audioClipName.Equals(Globals.AudioClips.ENTER_IN_FULL_HOUSE))
                {
                    audioSourceComponent.clip = audioclipSet[8];
                    audioClipHandlerRef.clipLength = 3.5f;
                }
                else if (audioClipName.Equals(Globals.AudioClips.WHEN_MY_TURN))
                {
                    audioSourceComponent.clip = audioclipSet[3];
                    audioClipHandlerRef.clipLength = 2.0f;
                }

                // A value matching no branch plays whatever clip and lifetime the prefab already
                // holds.
                audioClipHandlerRef.PlayClip();
            }
        }
    }
}
