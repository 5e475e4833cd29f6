/*
 * Runs when an animation ends, disabling a hidden pop-up's parent after a short delay and
 * destroying transient labels, power-ups and gift objects, chosen by the object's name.
 */
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    public void OnAnimationFinished()
    {
        if (name.Equals("PopUp") && GetComponent<Animator>().GetBool("IsHidden"))
        {
            CancelInvoke("DisableParent");
            // Cancelling first means repeated events never stack, and only the latest 0.4-second
            // timer disables the parent.
            Invoke("DisableParent", 0.4f);
        }

        if (name.Contains("TurnBonusLabel") || name.Contains("MessageLabel") || name.Contains("PowerUp") || name.Contains("SendingGift"))
        {
            Destroy(gameObject);
        }
    }

    void DisableParent()
    {
        gameObject.transform.parent.gameObject.SetActive(false);
    }
}
