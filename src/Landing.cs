/*
 * On startup, stores a device token if none exists, then uses the loaded profile to decide whether
 * to skip the landing screen: a registered user goes straight to the main menu and has profile and
 * gift data submitted.
 */
using UnityEngine;

public class Landing : MonoBehaviour
{
    [SerializeField] GameObject landingPanel, mainMenuPanel, guestWarningMessageLabel;

    // Used for initialization
    private void Start()
    {
        // If the player plays for the very first time, Then bypass the registration process as a guest player
        if (PlayerPrefs.HasKey("DeviceToken") == false)
            PlayerPrefs.SetString("DeviceToken", "DEVICE_TOKEN_PLACEHOLDER");

        CheckLogin();
    }

    // This method checks if the player has played as a registered (or guest) player before
    void CheckLogin()
    {
        // If the username is not empty that means the player has login before so the player can pass the registration process (Register as a guest or real player)
        if (Globals.profileDetails.Username != string.Empty)
        {
            // A guest player stays on the landing panel
            if (Globals.profileDetails.Username.Contains("Guest"))
                return;

            landingPanel.SetActive(false);
            guestWarningMessageLabel.SetActive(false);

            mainMenuPanel.SetActive(true);

            // Submission runs only for registered users, after the main menu is shown.
            FindObjectOfType<ProfilePlayer>().SubmitPlayerProfile();
            FindObjectOfType<InGameGifts>().SubmitInGameGift();
        }
    }
}
