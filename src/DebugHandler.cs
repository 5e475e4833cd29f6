/*
 * Turns off all Unity logging through Debug.unityLogger as soon as this object wakes.
 */
using UnityEngine;

public class DebugHandler : MonoBehaviour
{
    private void Awake()
    {
        Debug.unityLogger.logEnabled = false;
    }
}
