/*
 * Sets the gear's flag from the panel's old value, not its own, so both animators always end up
 * agreeing.
 */
using UnityEngine;

// Shows and hides the settings menu together with its gear image
public class AnimatorManager : MonoBehaviour
{
    public Animator contentPanel, gearImg;

    public void ToggleSettingsMenu()
    {
        bool value = contentPanel.GetBool("isHidden");
        contentPanel.SetBool("isHidden", !value);
        gearImg.SetBool("isHidden", !value);
    }
}
