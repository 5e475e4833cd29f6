/*
 * Drives a simulated phone through taps and typing against the backend and checks the message-box
 * text, which panels are active, the Globals caches and the rows DatabaseManager reads back.
 * Phone.NewName gives each test its own account name, so accounts left on the backend by other
 * tests cannot clash with it. Phone.User gives a phone already logged in as the named player, and
 * Phone.Guest gives one playing as a guest. The non-JSON test stops the backend and takes over its
 * port, so it must start the backend again in its finally block for the tests that follow. The
 * wait passed to Click gives a request time to be answered before anything is read.
 */
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Accounts against the backend replacement: register, log in and out, profile, leaderboard,
    /// gifts, app version, and the error paths they rest on.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Path of the message box's text, where every refusal, confirmation and error in these
        /// tests is read.
        /// </summary>
        const string Box = "Canvas/MessageBoxPanel/Box/MessageText";

        [Fact]
        public void Register_AsksForEveryFieldAndAMatchingConfirmation_ThenOpensTheLoginPanel()
        {
            Backend.Start();
            var name = Phone.NewName();
            var phone = Phone.Landing().Click("RegisterButton").Click("RegisterSubmitButton");
            Assert.Equal("PLEASE PROVIDE ALL REQUIRED CREDIANTIALS!", phone.Text(Box));
            // The passwords a and b differ, so this submit is refused by the confirmation check.
            // The half-second wait lets the form answer before the box is read.
            phone.Click("OkButton").Type("RegisterUserNameField", name).Type("RegisterPasswordField", "a").Type("RegisterConfirmPasswordField", "b")
                .Click("RegisterSubmitButton", 0.5f);
            Assert.StartsWith("CONFIRM PASSWORD DID NOT MATCHED", phone.Text(Box));
            // Retyping only the confirmation keeps the name and password, so the third submit
            // carries matching values and the registration panel gives way to the login panel.
            phone.Click("OkButton").Type("RegisterConfirmPasswordField", "a").Click("RegisterSubmitButton", 0.5f);
            Assert.Contains("SUCCESS", phone.Text(Box));
            Assert.True(phone.Active("LoginPanel") && !phone.Active("RegistrationPanel"));

            // The same name a second time is refused by the backend.
            phone.Click("OkButton").Click("LoginCloseButton").Register(name);
            // A refused registration leaves the registration panel open, and that is how the
            // backend's duplicate refusal is observed here.
            Assert.True(phone.Active("RegistrationPanel"));
        }

        [Fact]
        public void LogIn_AsksForBothFields_ShowsTheBackendsRefusal_ThenSavesTheProfileAndFetchesStatsAndGifts()
        {
            Backend.Start();
            var name = Phone.NewName();
            // Register ends on the login panel, as the first test shows, so a submit with nothing
            // typed meets the required-fields check.
            var phone = Phone.Landing().Register(name).Click("LoginSubmitButton");
            Assert.Equal("PLEASE PROVIDE ALL REQUIRED CREDIANTIALS!", phone.Text(Box));
            // A wrong password goes through to the backend and comes back as an INVALID message.
            phone.Click("OkButton").LogIn(name, "wrong");
            Assert.Contains("INVALID", phone.Text(Box));
            phone.Click("OkButton").LogIn(name);
            Assert.Equal(name, phone.Text("ProfileButton/Label"));
            // A new account shows its name on the profile button and a balance of 1000 coins.
            Assert.Equal("1000", phone.Text("CoinsLabel/Label"));
            // Single asserts that the local PlayerProfile table holds exactly one row after login,
            // and that row carries this user's name and a non-empty token.
            var saved = Phone.Find<DatabaseManager>().ReadTable<PlayerProfile>().Single();
            Assert.Equal(name, saved.Username);
            Assert.NotEmpty(saved.AccessToken);
            Assert.Equal(21, Globals.giftDetails.Count);
        }

        [Fact]
        public async Task LogIn_AnAnswerThatIsNotJson_ShowsTheConnectionMessage_AndClosesTheLoadingPanel()
        {
            // In the backend's place, a server that answers 200 with a web page, then with nothing.
            Backend.Stop();
            // One body for each login attempt, both sent with status 200: an HTML page and an
            // empty body. The loop below ends when both have been used.
            var bodies = new Queue<string>(new[] { "<html>Service Unavailable</html>", "" });
            var builder = WebApplication.CreateSlimBuilder();
            // Kestrel listens on the loopback at Backend.Port, which is where the app sends its
            // requests. Every request gets the next queued body, so a third request would make
            // Dequeue throw.
            builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, Backend.Port));
            await using var server = builder.Build();
            server.Run(ctx => ctx.Response.WriteAsync(bodies.Dequeue()));
            await server.StartAsync();
            try
            {
                var phone = Phone.Landing().Click("LoginButton");
                // Each pass checks that a body the app cannot parse ends in the connection message
                // and leaves no loading panel open. OkButton then closes the box for the next
                // attempt.
                while (bodies.Count > 0)
                {
                    phone.LogIn("someone", "pw");
                    Assert.StartsWith("CONNECTION LOST!", phone.Text(Box));
                    Assert.False(phone.Active("LoadingPanel"));
                    phone.Click("OkButton");
                }
            }
            finally
            {
                // Stopping this server frees the port before the backend starts again, so later
                // tests find the backend running even when an assertion above fails.
                await server.StopAsync();
                Backend.Start();
            }
        }

        [Fact]
        public void LogIn_WhileLoggedInElsewhere_AsksAndYesLogsTheOtherDeviceOut()
        {
            var name = Phone.NewName();
            // The first device logs in as this user, so the second device's login under the same
            // name meets a session that is already active.
            Phone.User(name);
            var second = Phone.Landing().Click("LoginButton").LogIn(name);
            Assert.Contains("ALREADY LOGGED-IN IN ANOTHER DEVICE", second.Text(Box));
            // Yes forces the login through. The 1.5 second wait covers logging the other device
            // out and completing this login.
            second.Click("YesButton", 1.5f);
            Assert.Equal(name, second.Text("ProfileButton/Label"));
            Assert.True(second.Active("MainMenuPanel"));
        }

        [Fact]
        public void LogOut_AsksThenReturnsToTheLandingPanelWithTheLocalDataReset()
        {
            // The logout button only raises a confirmation, and Yes carries out the logout.
            var phone = Phone.User(Phone.NewName()).Click("ProfileButton", 0.5f).Click("LogoutButton");
            Assert.Equal("ARE YOU SURE?", phone.Text(Box));
            phone.Click("YesButton", 0.5f);
            Assert.Contains("THIS DEVICE", phone.Text(Box));
            Assert.True(phone.Active("LandingPanel") && !phone.Active("MainMenuPanel"));
            // The local profile table keeps its one row, but the row's Username is emptied instead
            // of the row being removed.
            Assert.Equal("", Phone.Find<DatabaseManager>().ReadTable<PlayerProfile>().Single().Username);
        }

        [Fact]
        public void Profile_ShowsCachedValuesAtOnceThenTheBackends_AndGuestsGetTheLogInPrompt()
        {
            var phone = Phone.User(Phone.NewName());
            // Setting the cached wins to 7 just before the popup opens shows that the popup fills
            // first from Globals.profileDetails. Half a second later the backend's 0 for the new
            // account overwrites it.
            Globals.profileDetails.Wins = 7;
            phone.Player.Click("ProfileButton");
            Assert.Equal("7", phone.Text("WinsField/ValueText"));
            phone.Wait(0.5f);
            Assert.Equal("0", phone.Text("WinsField/ValueText"));
            // The rank is only checked to be digits, because its value depends on the other
            // accounts the backend holds.
            Assert.Matches("^[0-9]+$", phone.Text("RankField/ValueText"));
            Assert.True(phone.Active("PopUp/LogoutButton") && !phone.Active("PopUp/GetLoggedIn"));

            var guest = Phone.Guest().Click("ProfileButton");
            Assert.True(guest.Active("PopUp/GetLoggedIn") && !guest.Active("PopUp/LogoutButton"));
        }

        [Fact]
        public void Leaderboard_ListsTheBackendsPlayers_AndMarksTheOwnRow()
        {
            var name = Phone.NewName();
            var phone = Phone.User(name).Click("LeaderboardButton", 1.5f);
            // The rows are the LeaderboardLabel clones, and each row's first child holds the
            // player name in a Text.
            var rows = UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.name == "LeaderboardLabel(Clone)").ToList();
            Assert.NotEmpty(rows);
            var own = rows.Single(r => r.transform.GetChild(0).GetComponent<Text>().text == name);
            // The player's own row is marked by colour: its red channel is 0, while every other
            // row keeps 1.
            Assert.Equal(0f, own.color.r);
            Assert.All(rows.Where(r => r != own), r => Assert.Equal(1f, r.color.r));

            var guest = Phone.Guest().Click("LeaderboardButton", 1.5f);
            // A guest still gets the list, which is checked here only by a row's Name field
            // appearing in the printed scene.
            Assert.Contains("LeaderboardLabel(Clone)/Name", guest.Show());
        }

        [Fact]
        public void GiftCounters_AreSentWhenTheyChange_AndFetchedAtTheNextLogIn()
        {
            var name = Phone.NewName();
            // Buying one HEART and confirming raises its counter to 1 in memory. The logout that
            // follows resets local data, so the count seen after the next login is the one fetched
            // from the backend.
            var phone = Phone.User(name).Click("StoreButton").Click("GiftToggle").Click("HEART/BuyGiftButton").Click("YesButton", 0.5f);
            Assert.Equal(1, Globals.giftDetails.Single(g => g.GiftName == "HEART").GiftCounter);
            phone.Click("ShopPanel/BoxParent/Box/CloseButton").Click("ProfileButton", 0.5f).Click("LogoutButton").Click("YesButton", 0.5f);

            Phone.Landing().Click("LoginButton").LogIn(name);
            Assert.Equal(1, Globals.giftDetails.Single(g => g.GiftName == "HEART").GiftCounter);
            // The fetched count has to appear both in the in-memory list and in the GiftDetails
            // table.
            Assert.Equal(1, Phone.Find<DatabaseManager>().ReadTable<GiftDetails>().Single(g => g.GiftName == "HEART").GiftCounter);
        }

        [Fact]
        public void AppVersion_AsksTheBackendAndLogsItsAnswer()
        {
            var phone = Phone.User(Phone.NewName());
            // Logging is switched on so the app's log lines reach the output that Phone.Console
            // captures.
            UnityEngine.Debug.unityLogger.logEnabled = true;
            var printed = Phone.Console(() => phone.Click("AppVersionButton", 0.5f));
            // The checked line is the app's prefix followed by the backend's JSON answer, which
            // names the device type and a version.
            Assert.Contains("App Version :  {\"deviceType\":\"iPhone\",\"version\":", printed);
        }

        [Fact]
        public void ReturningPlayer_OpensOnTheMainMenu_AndSendsItsStats_ButAnExpiredSessionAsksToSignInAgain()
        {
            var name = Phone.NewName();
            var phone = Phone.User(name);
            Globals.profileDetails.Coins = 1234;
            // 1234 is written to the local profile table, so its showing on the profile after the
            // restart traces the saved stats through the app's start-up.
            Phone.Find<DatabaseManager>().UpdateTable(Globals.profileDetails);

            // Restart reopens the app. Three seconds let the stored session be recognised and open
            // the main menu instead of the landing panel.
            phone = phone.Restart().Wait(3);
            Assert.True(phone.Active("MainMenuPanel") && !phone.Active("LandingPanel"));
            phone.Click("ProfileButton", 0.5f);
            Assert.Equal("1234", phone.Text("CoinsLabel/Label"));

            // Restarting the backend ends the saved session. The next profile request is then
            // refused, and the app signs the player out and blanks the saved username.
            Backend.Restart();
            phone.Click("ProfilePanel/PopUp/CloseButton").Click("ProfileButton", 0.5f);
            Assert.Equal("PLEASE SIGN-IN TO PLAY!", phone.Text(Box));
            Assert.True(phone.Active("LandingPanel") && !phone.Active("MainMenuPanel"));
            Assert.Equal("", Phone.Find<DatabaseManager>().ReadTable<PlayerProfile>().Single().Username);
        }
    }
}
