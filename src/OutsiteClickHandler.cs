/*
 * Logs a debug message on each pointer-up event this object receives.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OutsiteClickHandler : MonoBehaviour, IPointerUpHandler
{
    public void OnPointerUp(PointerEventData ped)
    {
        // To debug
        Debug.Log("Pointer Up......");
    }
}
