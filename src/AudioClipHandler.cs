/*
 * Plays the AudioSource on this object, then destroys the object after clipLength seconds, which
 * the caller sets before calling PlayClip.
 */
using System.Collections;
using UnityEngine;

public class AudioClipHandler : MonoBehaviour
{
    [HideInInspector]
    public float clipLength;

    IEnumerator DestroyObject()
    {
        yield return new WaitForSeconds(clipLength);
        Destroy(gameObject);
    }

    public void PlayClip()
    {
        GetComponent<AudioSource>().Play();
        StartCoroutine(DestroyObject());
    }
}
