/*
 * Animates a gift in two legs: it glides to local zero, waits, then glides to the target's local
 * position, and finally waits one more second.
 */
using System.Collections;
using UnityEngine;

// This script is attached to the sending gift prefab
public class SendingGift : MonoBehaviour
{
    // The running coroutine that moves the gift
    IEnumerator moveGiftToDesiredPositionCoroutine;

    // This positin represents the end position (aka box position) for this gift animation
    Transform desiredPoint;

    public void MoveGift(Transform endPoint)
    {
        this.desiredPoint = endPoint;

        moveGiftToDesiredPositionCoroutine = MoveGiftToDesiredPosition(1f);
        StartCoroutine(moveGiftToDesiredPositionCoroutine);
    }

    IEnumerator MoveGiftToDesiredPosition(float time)
    {
        float t = 0;
        while (t < time)
        {
            // t rises by deltaTime/time each frame, so with time 1 it reaches 1 after about a
            // second, and lerping from the current position with a growing t eases out, while
            // Vector2.Lerp clamps t so the last step lands exactly.
            t += Time.deltaTime / time;
            transform.localPosition = Vector2.Lerp(transform.localPosition, Vector2.zero, t);
            yield return null;
        }

        yield return new WaitForSeconds(time);

        t = 0;
        while (t < time)
        {
            t += Time.deltaTime / time;
            // The target's localPosition is used as this object's local position, so it only lines
            // up when both share a parent space, and assigning a Vector2 sets z to 0.
            transform.localPosition = Vector2.Lerp(transform.localPosition, desiredPoint.localPosition, t);
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        StopCoroutine(moveGiftToDesiredPositionCoroutine);
    }
}
