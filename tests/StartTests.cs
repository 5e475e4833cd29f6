/*
 * Starts a Phone fresh or restarts it, then checks the loading bar, the landing panel, the
 * database file and the device token in PlayerPrefs. It also checks that a guest profile and the
 * settings carry over a restart, and that a reset empties the saved profile and gifts. Waits are
 * in seconds of play time, so a later `Active` or `Show` sees the state at that moment.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Start, returning player, guest, settings, reset.</summary>
    public class StartTests
    {
        [Fact]
        public void Start_FillsTheBarThenOpensLanding_CopiesTheDatabaseAndStoresTheDeviceToken()
        {
            var phone = new Phone().Wait(1.5f);
            Assert.Contains("--- Loading ---", phone.Show());
            // By 1.5 seconds the bar is at 0.90, and one more second reaches the landing panel.
            Assert.Contains("image progress_bar fill 0.90", phone.Show());
            phone.Wait(1);
            Assert.Contains("--- Landing ---", phone.Show());
            Assert.True(File.Exists(Path.Combine(phone.Data, "2D_LudoGame.db")));
            Assert.True(PlayerPrefs.HasKey("DeviceToken"));
            Assert.True(phone.Active("LandingPanel/PlayAsGuestButton"));

            // A start that can't read the shipped database leaves none behind; the next start copies it.
            var data = Application.dataPath;
            // Pointing `Application.dataPath` at a folder that does not exist means the shipped
            // database cannot be read. It is restored in `finally` so that the restart below, and
            // other tests, copy from the real path.
            Application.dataPath = Path.Combine(phone.Data, "no-app");
            try
            {
                phone = new Phone();
                phone.Player.Wait(2.5f);
                Assert.False(File.Exists(Path.Combine(phone.Data, "2D_LudoGame.db")));
            }
            finally
            {
                Application.dataPath = data;
            }
            Assert.True(phone.Restart().Wait(2.5f).Active("LandingPanel/PlayAsGuestButton"));
        }

        [Fact]
        public void PlayAsGuest_SavesAGuestWith1000CoinsAndGems_AndALaterStartReusesIt()
        {
            var phone = Phone.Guest();
            var name = phone.Text("ProfileButton/Label");
            Assert.Matches("^Guest[0-9]{3}$", name);
            Assert.Equal("1000", phone.Text("CoinsLabel/Label"));
            Assert.Equal("1000", phone.Text("GemsLabel/Label"));

            // Returning guest: the landing panel stays, and playing as guest again keeps the profile.
            phone = phone.Restart().Wait(2.5f);
            Assert.True(phone.Active("LandingPanel"));
            Assert.False(phone.Active("MainMenuPanel"));
            phone.Click("PlayAsGuestButton", 1.5f);
            Assert.Equal(name, phone.Text("ProfileButton/Label"));
        }

        [Fact]
        public void Settings_SlideTheMenu_ToggleMusicAndSound_AndAreSavedAcrossStarts()
        {
            var phone = Phone.Guest();
            Assert.Contains("Pnl_Content: hidden", phone.Show());
            // The one-second wait lets the settings content slide into view.
            phone.Click("SettingsButton", 1);
            Assert.DoesNotContain("Pnl_Content: hidden", phone.Show());

            phone.Click("MusicToggleButton").Click("SoundToggleButton");
            Assert.Contains("Music: audio paused", phone.Show());
            Assert.False(Globals.gameDetails.IsSFX);

            // After a restart, both toggles are still off and the music is still paused. Turning
            // music back on plays it.
            phone = phone.Restart().Wait(2.5f).Click("PlayAsGuestButton", 1.5f);
            Assert.Contains("MusicToggleButton: toggle off", phone.Show());
            Assert.Contains("SoundToggleButton: toggle off", phone.Show());
            Assert.Contains("Music: audio paused", phone.Show());
            phone.Click("MusicToggleButton");
            Assert.Contains("Music: audio playing", phone.Show());
        }

        [Fact]
        public void ResetDatabase_EmptiesTheProfileAndTheGiftCounters()
        {
            var phone = Phone.Guest();
            // One counter is set to 3 in memory first, so the reset is seen to zero counters that
            // were not zero.
            Globals.giftDetails[0].GiftCounter = 3;
            phone.Click("ResetDatabaseButton");
            var db = Phone.Find<DatabaseManager>();
            Assert.Equal("", db.ReadTable<PlayerProfile>().Single().Username);
            Assert.All(db.ReadTable<GiftDetails>(), g => Assert.Equal(0, g.GiftCounter));
            Assert.Equal("", Globals.profileDetails.Username);
        }
    }
}
