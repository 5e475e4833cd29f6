/*
 * Each test starts two to four guest players as PlayerProcess objects, drives them through clicks,
 * typed text and waits, and reads each one's screen dump with `Show`, `Screen` and `Until`.
 * Screens are plain text lines of the form `path: kind "text"`, so most checks are substring or
 * regex matches on that text. The static helpers at the end build on this: `Label` pulls a quoted
 * label value out of a dump, `Meet` puts several players in one game at a given bet, `PlayTurn`
 * plays out a colour's turn, and `OneWinSaved` walks back to the profile. Tests that dispose a
 * player mid-test do so on purpose, to act out a leaver.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>Online play through the Photon stand-in: betting, meeting in a room, the lobby countdown,
    /// private tables, team up, disconnecting; then the games: mirrored rolls and moves, turns, gifts,
    /// leavers.</summary>
    public class OnlineTests
    {
        /// <summary>
        /// Matches any TimerLabel whose text begins with "0", so waiting on it waits until a lobby
        /// countdown is showing.
        /// </summary>
        const string Countdown = "TimerLabel: \"0";

        [Fact]
        public void BettingPanel_StepsByTheMinimumUpToTheCoins_AndTooFewCoinsGiveAMessage()
        {
            // Each Plus or Minus click moves the bet by 50. With 120 coins, the first Plus goes
            // from 50 to 100, and Plus is then disabled because 150 would exceed the coins. Minus
            // returns to 50, the minimum, and is then disabled.
            var phone = Phone.Guest();
            Globals.profileDetails.Coins = 120;
            phone.Click("PlayOnlineButton").Click("PlusButton");
            Assert.Contains("AmountLabel: \"100 GOLD\"", phone.Show());
            Assert.Contains("PlusButton: button (disabled)", phone.Show());
            phone.Click("MinusButton");
            Assert.Contains("AmountLabel: \"50 GOLD\"", phone.Show());
            Assert.Contains("MinusButton: button (disabled)", phone.Show());

            phone.Click("BettingPanel/PopUp/CloseButton");
            // With 40 coins, even the minimum bet of 50 is out of reach, so the betting panel
            // never opens and a message shows instead.
            Globals.profileDetails.Coins = 40;
            phone.Click("PlayOnlineButton");
            Assert.Contains("IN-SUFFICIENT GOLD COINS!", phone.Show());
            Assert.False(phone.Active("BettingPanel"));
        }

        [Fact]
        public void RoomsMatchByTypeAndBet_OthersOpenTheirOwn()
        {
            var p = PlayerProcess.Guests(3);
            using var a = p[0];
            using var b = p[1];
            using var c = p[2];
            // The three players look for different rooms: a bets 200 (three Plus clicks), b uses
            // team up, and c bets 150. Each therefore sits alone, with no second seat filled.
            a.Click("PlayOnlineButton", "PlusButton", "PlusButton", "PlusButton", "PlayButton").Until("Room joined!");
            b.Click("TeamUpButton").Until("Room joined! Waiting for another team player to join ...");
            c.Click("PlayOnlineButton", "PlusButton", "PlusButton", "PlayButton").Until("Room joined!");
            foreach (var phone in p)
                Assert.DoesNotContain("Seat2/Player", phone.Show());

            // A started game closes its room, so a later player at that bet opens its own.
            b.Click("DissconnectButton", "PlayOnlineButton", "PlusButton", "PlusButton", "PlayButton");
            foreach (var phone in new[] { b, c }) phone.Until("--- Gameplay ---", 25);
            // a also asks for a 150 room, but c's room closed when its game started, so a sits in
            // seat 1 of a new room. The two-second wait checks that nobody joins it.
            a.Click("DissconnectButton", "PlayOnlineButton", "PlusButton", "PlusButton", "PlayButton").Until("Room joined!").Send("wait 2");
            Assert.Contains("Seat1/Player/NameLabel: \"You\"", a.Show());
        }

        [Fact]
        public void PrivateTable_CreateSharesTheCode_EmptyMalformedAndUnknownCodesFail_TheCodeJoins()
        {
            var p = PlayerProcess.Guests(2);
            using var a = p[0];
            using var b = p[1];
            var screen = a.Click("PrivateTableButton", "PlusButton", "CreateRoomButton", "TableCodeShareButton").Screen("[Share]");
            // The code is six digits and `_B100`; one Plus click made the bet 100, and the suffix
            // carries that bet.
            string code = Regex.Match(screen, "LabelBox/Label: \"([0-9]{6}_B100)\"").Groups[1].Value;
            Assert.Contains("[Share] Share code with your freinds: " + code, screen);
            a.Click("StartPrivateTableButton").Until("Room joined! Waiting for other players to join ...");

            b.Click("PrivateTableButton", "JoinRoomButton", "JoinPrivateTableButton").Until("PLEASE ENTER TABLE CODE.");
            // Replacing `_B` with `-` gives a code of the wrong shape. That is rejected as invalid
            // before any join is tried, unlike the well-formed code in the next step.
            b.Click("OkButton").Send("type CodeInputField " + code.Replace("_B", "-")).Click("JoinPrivateTableButton").Until("INVALID TABLE CODE.");
            // A well-formed code that was never handed out is expected to fail at the join itself.
            b.Click("OkButton").Send("type CodeInputField 000000_B100").Click("JoinPrivateTableButton");
            // After the 5.2-second wait, the failure must have closed the status panel and left
            // the code input open, so a retry can be typed.
            b.Until("Failed to join Private Room! Please try after sometime ...").Send("wait 5.2");
            screen = b.Show();
            Assert.Contains("PrivateTableCodeEnterPanel/PopUp/Content/CodeInputField", screen);
            Assert.DoesNotContain("MultiplayerStatusPanel", screen);

            // The real code puts b in seat 2. The lobby countdown starts, and a is told that b
            // connected.
            b.Send("type CodeInputField " + code).Click("JoinPrivateTableButton");
            Assert.Contains("Seat2/Player/NameLabel: \"You\"", b.Screen(Countdown));
            a.Until("' Connected. Waiting for other players to join ...");
        }

        [Fact]
        public void DisconnectInTheLobby_ReturnsToTheMenu_ANewcomerTakesTheFreeSeat_AndASecondGameInTheSessionPlaysAsTheFirst()
        {
            var p = PlayerProcess.Guests(3);
            using var a = p[0];
            using var b = p[1];
            using var c = p[2];
            // a and b both bet 250 (four Plus clicks) and meet. b leaves once the countdown shows
            // and lands back on the main menu, while a goes back to searching with seat 2 empty.
            a.Click("PlayOnlineButton", "PlusButton", "PlusButton", "PlusButton", "PlusButton", "PlayButton").Until("Room joined!");
            b.Click("PlayOnlineButton", "PlusButton", "PlusButton", "PlusButton", "PlusButton", "PlayButton").Until(Countdown);
            var screen = b.Click("DissconnectButton").Show();
            Assert.Contains("PlayOnlineButton", screen);
            Assert.DoesNotContain("MultiplayerStatusPanel", screen);
            screen = a.Screen("' Disconnected. Searching for a new opponent ...");
            Assert.DoesNotContain("Seat2/Player", screen);

            // The newcomer sits where the leaver sat, and the turn passes to it.
            Meet(4, c);
            a.Until("--- Gameplay ---", 5);
            // c took the freed seat, so both phones show c as the Yellow player.
            Assert.Equal(c.Name, Label(a.Show(), "YellowPlayerHUD/NameLabel"));
            Assert.Equal(c.Name, Label(c.Show(), "YellowPlayerHUD/NameLabel"));
            PlayTurn(a, "Blue");
            c.Until("YellowPlayerHUD/YellowDice: button\n");

            // Home from the pause panel leaves; the same two play again as master and guest.
            a.Send("wait 5").Click("PauseButton", "HomeButton", "YesButton").Until("PlayAsGuestButton");
            c.Until("WiningHomeButton").Click("WiningHomeButton").Until("PlayAsGuestButton");
            a.Click("PlayAsGuestButton").Until("PlayOnlineButton");
            c.Click("PlayAsGuestButton").Until("PlayOnlineButton");
            // Both players come back as guests and meet again at the same bet. a, joining first,
            // is Blue and rolls first, and its double-six release shows on c's board, just as in a
            // first game.
            Meet(4, a, c);
            a.Until("BluePlayerHUD/BlueDice: button\n").Click("DoubleSixButton");
            c.Until("ChipsContainerBlue/BlueChip(Clone)3: chip on BlueStartSlot").Send("wait 1");
            Assert.Contains("ChipsContainerBlue/BlueChip(Clone)3: chip on BlueStartSlot", c.Show());
        }

        [Fact]
        public void PlayOnline_TheLobbyCountsDown_ThenBetNamesMirroredRollsAndMovesTurnsByIdTimersGifts_AndTheLeaverLetsTheOtherWin()
        {
            var p = PlayerProcess.Guests(2);
            using var a = p[0];
            using var b = p[1];
            // Five Plus clicks set the bet to 300. Each guest starts with 1000 coins, so both HUDs
            // later show 700.
            a.Click("PlayOnlineButton", "PlusButton", "PlusButton", "PlusButton", "PlusButton", "PlusButton", "PlayButton").Until("Room joined! Waiting for other players to join ...");
            b.Click("PlayOnlineButton", "PlusButton", "PlusButton", "PlusButton", "PlusButton", "PlusButton", "PlayButton");
            Assert.Contains("Seat2/Player/NameLabel: \"You\"", b.Screen(Countdown));
            var screen = a.Screen("' Connected. Waiting for other players to join ...");
            Assert.Contains("Seat1/Player/NameLabel: \"You\"", screen);
            Assert.Contains("Seat2/Player/NameLabel: \"" + b.Name + "\"", screen);
            // The master waits up to 12 seconds for everyone to connect, then up to 8 for
            // gameplay. The guest must reach gameplay within 2 seconds after that.
            a.Until("All Players are conneted! Starting game...", 12).Until("--- Gameplay ---", 8);
            b.Until("--- Gameplay ---", 2);

            screen = a.Screen("BluePlayerHUD/ProfileImage/TurnIndicator");
            foreach (var s in new[] { screen, b.Screen("BluePlayerHUD/ProfileImage/TurnIndicator") })
            {
                Assert.Equal(a.Name, Label(s, "BluePlayerHUD/NameLabel"));
                Assert.Equal(b.Name, Label(s, "YellowPlayerHUD/NameLabel"));
                Assert.Equal("700", Label(s, "CoinsLabel/Label"));
            }
            // Only a, the player whose turn it is, has an active die. Gift boxes appear on the
            // opponent's HUD and never on your own.
            Assert.Contains("BlueDice: button\n", screen);
            Assert.Contains("YellowPlayerHUD/GiftBoxButton", screen);
            Assert.DoesNotContain("BluePlayerHUD/GiftBoxButton", screen);
            // One second and a half later, both phones' Blue turn timers must have dropped by at
            // least one, staying inside the lower bounds asserted here.
            int own = Timer(a, "Blue"), other = Timer(b, "Blue");
            Thread.Sleep(1500);
            Assert.InRange(Timer(a, "Blue"), 30, own - 1);
            Assert.InRange(Timer(b, "Blue"), 50, other - 1);

            // Double six: the roll, the release and a move of six, mirrored; the double gives the turn back.
            a.Click("DoubleSixButton").Send("wait 1.5");
            b.Until("BlueDice/Dice2: image dice_6").Until("ChipsContainerBlue/BlueChip(Clone)3: chip on BlueStartSlot");
            // `Dice_2_Number` moves the released chip by a single die, 6, from the start slot to
            // Slot_11. b must see the same move, and the double six keeps the turn with a.
            a.Click("BlueChip(Clone)3", "BlueChip(Clone)3/DiceNumberDialog/Dice_2_Number").Send("wait 1.5");
            b.Until("BlueChip(Clone)3: chip on Slot_11");
            a.Until("BluePlayerHUD/BlueDice: button\n");

            // The turn goes to the next player id and back (to the first).
            PlayTurn(a, "Blue");
            b.Until("YellowPlayerHUD/YellowDice: button\n");
            // Once a's turn has passed, both phones list the same chips on the same slots. `Chips`
            // sorts the lines, so the order of the dump does not matter.
            Assert.Equal(Chips(a.Show()), Chips(b.Send("wait 0.5").Show()));
            PlayTurn(b, "Yellow");
            a.Until("BluePlayerHUD/BlueDice: button\n");

            // A gift from the opponent's HUD: it flies on both phones and the receiver's counter rises.
            b.Click("BluePlayerHUD/GiftBoxButton").Until("StoreTitle: \"GIFT STORE\"").Click("BOWL/BuyGiftButton").Until("SEND \"BOWL\" AS A GIFT").Click("YesButton");
            Assert.Contains("SendingGift(Clone)/Icon: image gift_bowl", a.Screen("SendingGift(Clone)"));
            Assert.Equal("650", Label(b.Show(), "CoinsLabel/Label"));
            // The gift raised a's bowl counter to 1, so a's store offers USE instead of a price.
            screen = a.Click("YellowPlayerHUD/GiftBoxButton").Screen("GIFT STORE");
            Assert.Equal("1", Label(screen, "BOWL/GiftCounter/Text"));
            Assert.Equal("USE", Label(screen, "BOWL/BuyGiftButton/UseLabel"));

            // The leaver: the other is told and wins twice the bet; leaving the results adds no loss.
            a.Dispose();
            Assert.Contains("MessageLabel(Clone): \"" + a.Name + " Disconnected!\\nYou are the winner.\"", b.Screen("Disconnected!"));
            screen = b.Screen("WiningHomeButton");
            Assert.Equal(b.Name, Label(screen, "FirstPosition/UsernameText"));
            Assert.Equal("1250", Label(screen, "CoinsLabel/Label"));
            OneWinSaved(b);
        }

        [Fact]
        public void TeamUp_GathersFourInOneRoom_PlaysInTwoTeams_AndALeaverHandsTheWinToTheOtherTeam()
        {
            var phones = PlayerProcess.Guests(4);
            try
            {
                // The four join one team-up room in order, and each waits for the status its place
                // in the room produces. The fourth one's join starts the countdown.
                phones[0].Click("TeamUpButton").Until("Room joined! Waiting for another team player to join ...");
                phones[1].Click("TeamUpButton").Until("Room joined! Waiting for opponent team players to join ...");
                phones[2].Click("TeamUpButton").Until("Seat3/Player/NameLabel: \"You\"");
                phones[3].Click("TeamUpButton").Until("Room joined! Players of both teams are connected! Starting Game ...");
                foreach (var phone in phones)
                    Assert.Contains("Seat4/Player", phone.Screen(Countdown));
                string[] seats = { "Blue", "Yellow", "Green", "Red" };
                foreach (var phone in phones)
                {
                    var screen = phone.Screen("RedPlayerHUD/NameLabel", 25);
                    for (int i = 0; i < 4; i++)
                    {
                        // Seat i maps to Blue, Yellow, Green, Red in joining order. The first two
                        // joiners are team_a and the last two team_b, on every phone.
                        Assert.Equal(phones[i].Name, Label(screen, seats[i] + "PlayerHUD/NameLabel"));
                        Assert.Contains(seats[i] + "PlayerHUD/TeamIcon: image team_" + (i < 2 ? "a" : "b"), screen);
                    }
                }
                phones[0].Until("BlueDice: button\n").Click("DoubleSixButton");
                foreach (var phone in phones) phone.Until("ChipsContainerBlue/BlueChip(Clone)3: chip on BlueStartSlot");

                // Leaving from seat 3 (Green, team B) hands the win to team A, whose two names
                // fill first and second place on every remaining phone.
                phones[2].Dispose();
                int[] others = { 0, 1, 3 };
                foreach (var i in others)
                    Assert.Contains(phones[2].Name + " player of TEAM_B Disconnected!\\n So TEAM_A wins.", phones[i].Screen("Disconnected!"));
                foreach (var i in others)
                {
                    var screen = phones[i].Screen("WiningHomeButton");
                    Assert.Equal(phones[0].Name, Label(screen, "FirstPosition/UsernameText"));
                    Assert.Equal(phones[1].Name, Label(screen, "Position2/UsernameText"));
                }
                // Both team A phones are paid the win (the HUD follows a frame after the results).
                foreach (var i in new[] { 0, 1 }) phones[i].Until("CoinsLabel/Label: \"1050\"", 2);
                OneWinSaved(phones[1]);
            }
            finally
            {
                foreach (var phone in phones) phone.Dispose();
            }
        }

        [Fact]
        public void ThreePlayers_TheLastLeavesMidGame_TheTurnGoesToTheLiveNextPlayer()
        {
            var p = PlayerProcess.Guests(3);
            using var a = p[0];
            using var b = p[1];
            using var c = p[2];
            Meet(1, a, b, c);
            a.Until("BluePlayerHUD/BlueDice: button\n");
            Thread.Sleep(10000);
            c.Dispose();
            a.Until(c.Name + " Disconnected!");
            PlayTurn(a, "Blue");
            b.Until("YellowPlayerHUD/YellowDice: button\n");
        }

        /// <summary>Each phone in turn plays online with PLUS clicks on the bet; all meet in Gameplay.</summary>
        static void Meet(int plus, params PlayerProcess[] phones)
        {
            // Builds the click list PlayOnline, `plus` Plus clicks, then Play. With four Plus
            // clicks, for example, the bet is 250. All phones join first, and only then does each
            // wait up to 25 seconds for gameplay, so the room can fill.
            var play = new[] { "PlayOnlineButton" }.Concat(Enumerable.Repeat("PlusButton", plus)).Append("PlayButton").ToArray();
            foreach (var phone in phones) phone.Click(play).Until("Room joined!");
            foreach (var phone in phones) phone.Until("--- Gameplay ---", 25);
        }

        /// <summary>From the results back to the main menu as a guest: the profile shows one win and no loss.</summary>
        static void OneWinSaved(PlayerProcess phone)
        {
            // Going home from the results and playing as a guest again reloads the saved profile,
            // so the counts read here come from storage.
            var screen = phone.Click("WiningHomeButton").Until("PlayAsGuestButton").Click("PlayAsGuestButton").Until("PlayOnlineButton").Click("ProfileButton").Screen("WinsField");
            Assert.Equal("1", Label(screen, "WinsField/ValueText"));
            Assert.Equal("0", Label(screen, "LoseField/ValueText"));
        }

        static int Timer(PlayerProcess phone, string colour) => int.Parse(Label(phone.Show(), colour + "PlayerHUD/ProfileImage/TimerLabel"));

        /// <summary>
        /// The path is escaped so that characters such as `(` in `BlueChip(Clone)3` match
        /// literally. A path that is not on screen gives an empty string, since an unmatched
        /// group's value is empty.
        /// </summary>
        static string Label(string screen, string path) => Regex.Match(screen, Regex.Escape(path) + ": \"([^\"]*)\"").Groups[1].Value;

        /// <summary>Plays COLOUR's turn with plain rolls, moving a chip that stands out of its house by
        /// the total (or a die), until the turn has passed on.</summary>
        static void PlayTurn(PlayerProcess phone, string colour)
        {
            // Each pass first returns if the turn indicator is gone. Otherwise it rolls, waits a
            // second, and looks for a chip with a turn indicator on the board outside a home slot.
            // When no such chip can move, the loop just rolls again on the next pass. A movable
            // chip is moved by the total if that button exists, otherwise by one die. After 12
            // passes still holding the turn, the test fails.
            for (int i = 0; i < 12; i++)
            {
                if (!phone.Show().Contains(colour + "PlayerHUD/ProfileImage/TurnIndicator")) return;
                var chip = Regex.Match(phone.Click(colour + "Dice").Send("wait 1").Show(), @"Board/(?!\w+HomeSlot/)\S*/(" + colour + @"Chip\(Clone\)\d)/TurnIndicator");
                if (!chip.Success) continue;
                string screen = phone.Click(chip.Groups[1].Value).Show(), name = Regex.Escape(chip.Groups[1].Value);
                var move = Regex.Match(screen, name + "/TotalDiceNumberDialog/TotalNumber: button");
                if (!move.Success) move = Regex.Match(screen, name + @"/DiceNumberDialog/Dice_\d_Number: button");
                phone.Click(move.Value.Replace(": button", "")).Send("wait 2.6");
            }
            Assert.Fail(colour + " kept the turn");
        }

        /// <summary>The chips and where they stand.</summary>
        static string Chips(string screen) => string.Join("\n", Regex.Matches(screen, @"\w+Chip\(Clone\)\d: chip on \w+").Select(m => m.Value).OrderBy(c => c));
    }
}
