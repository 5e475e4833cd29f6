using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 24-26 and 28 as far as the Landing scene and the lobby go: betting, meeting in a
    /// room through the Photon stand-in, the lobby countdown, private tables, team up, disconnecting.</summary>
    public class OnlineTests
    {
        const string Countdown = "TimerLabel: \"0";

        [Fact]
        public void BettingPanel_StepsByTheMinimumUpToTheCoins_AndTooFewCoinsGiveAMessage()
        {
            var phone = Phone.Guest();
            Globals.profileDetails.Coins = 120;
            phone.Click("PlayOnlineButton").Click("PlusButton");
            Assert.Contains("AmountLabel: \"100 GOLD\"", phone.Show());
            Assert.Contains("PlusButton: button (disabled)", phone.Show());
            phone.Click("MinusButton");
            Assert.Contains("AmountLabel: \"50 GOLD\"", phone.Show());
            Assert.Contains("MinusButton: button (disabled)", phone.Show());

            phone.Click("BettingPanel/PopUp/CloseButton");
            Globals.profileDetails.Coins = 40;
            phone.Click("PlayOnlineButton");
            Assert.Contains("IN-SUFFICIENT GOLD COINS!", phone.Show());
            Assert.False(phone.Active("BettingPanel"));
        }

        [Fact]
        public void PlayOnline_ASecondPlayerWithTheSameBetJoins_TheLobbyCountsDown_AndBothLoadGameplay()
        {
            var p = PlayerProcess.Guests(2);
            using var a = p[0];
            using var b = p[1];
            a.Click("PlayOnlineButton", "PlusButton", "PlayButton").Until("Room joined! Waiting for other players to join ...");
            b.Click("PlayOnlineButton", "PlusButton", "PlayButton");
            Assert.Contains("Seat2/Player/NameLabel: \"You\"", b.Screen(Countdown));
            var screen = a.Screen("' Connected. Waiting for other players to join ...");
            Assert.Contains("Seat1/Player/NameLabel: \"You\"", screen);
            Assert.Contains("Seat2/Player/NameLabel: \"Guest", screen);
            a.Until("All Players are conneted! Starting game...", 12).Until("--- Gameplay ---", 8);
            b.Until("--- Gameplay ---", 2);
        }

        [Fact]
        public void RoomsMatchByTypeAndBet_OthersOpenTheirOwn()
        {
            var p = PlayerProcess.Guests(3);
            using var a = p[0];
            using var b = p[1];
            using var c = p[2];
            a.Click("PlayOnlineButton", "PlusButton", "PlusButton", "PlusButton", "PlayButton").Until("Room joined!");
            b.Click("TeamUpButton").Until("Room joined! Waiting for another team player to join ...");
            c.Click("PlayOnlineButton", "PlusButton", "PlusButton", "PlayButton").Until("Room joined!");
            foreach (var phone in p)
                Assert.DoesNotContain("Seat2/Player", phone.Show());
        }

        [Fact]
        public void PrivateTable_CreateSharesTheCode_EmptyMalformedAndUnknownCodesFail_TheCodeJoins()
        {
            var p = PlayerProcess.Guests(2);
            using var a = p[0];
            using var b = p[1];
            var screen = a.Click("PrivateTableButton", "PlusButton", "CreateRoomButton", "TableCodeShareButton").Screen("[Share]");
            string code = Regex.Match(screen, "LabelBox/Label: \"([0-9]{6}_B100)\"").Groups[1].Value;
            Assert.Contains("[Share] Share code with your freinds: " + code, screen);
            a.Click("StartPrivateTableButton").Until("Room joined! Waiting for other players to join ...");

            b.Click("PrivateTableButton", "JoinRoomButton", "JoinPrivateTableButton").Until("PLEASE ENTER TABLE CODE.");
            b.Click("OkButton").Send("type CodeInputField " + code.Replace("_B", "-")).Click("JoinPrivateTableButton").Until("INVALID TABLE CODE.");
            b.Click("OkButton").Send("type CodeInputField 000000_B100").Click("JoinPrivateTableButton");
            b.Until("Failed to join Private Room! Please try after sometime ...").Send("wait 5.2");
            screen = b.Show();
            Assert.Contains("PrivateTableCodeEnterPanel/PopUp/Content/CodeInputField", screen);
            Assert.DoesNotContain("MultiplayerStatusPanel", screen);

            b.Send("type CodeInputField " + code).Click("JoinPrivateTableButton");
            Assert.Contains("Seat2/Player/NameLabel: \"You\"", b.Screen(Countdown));
            a.Until("' Connected. Waiting for other players to join ...");
        }

        [Fact]
        public void TeamUp_GathersFourPlayersInOneRoom_AndCountsDown()
        {
            var phones = PlayerProcess.Guests(4);
            try
            {
                phones[0].Click("TeamUpButton").Until("Room joined! Waiting for another team player to join ...");
                phones[1].Click("TeamUpButton").Until("Room joined! Waiting for opponent team players to join ...");
                phones[2].Click("TeamUpButton").Until("Seat3/Player/NameLabel: \"You\"");
                phones[3].Click("TeamUpButton").Until("Room joined! Players of both teams are connected! Starting Game ...");
                foreach (var phone in phones)
                    Assert.Contains("Seat4/Player", phone.Screen(Countdown));
            }
            finally
            {
                foreach (var phone in phones) phone.Dispose();
            }
        }

        [Fact]
        public void DisconnectInTheLobby_ReturnsToTheMenu_AndTheOtherPlayerSearchesAgain()
        {
            var p = PlayerProcess.Guests(2);
            using var a = p[0];
            using var b = p[1];
            a.Click("PlayOnlineButton", "PlusButton", "PlusButton", "PlusButton", "PlusButton", "PlayButton").Until("Room joined!");
            b.Click("PlayOnlineButton", "PlusButton", "PlusButton", "PlusButton", "PlusButton", "PlayButton").Until(Countdown);
            var screen = b.Click("DissconnectButton").Show();
            Assert.Contains("PlayOnlineButton", screen);
            Assert.DoesNotContain("MultiplayerStatusPanel", screen);
            screen = a.Screen("' Disconnected. Searching for a new opponent ...");
            Assert.DoesNotContain("Seat2/Player", screen);
        }
    }
}
