/*
 * Plays local games in the Gameplay scene through the simulated phone. Game opens a pass-and-play
 * or bot match, Dice forces the values of every RollDice, Put stands chips on chosen squares, and
 * Move taps a chip and then one of its number buttons. The board is read back from Phone.Show's
 * printout: On picks out the square a chip stands on, and Turn checks a colour's turn indicator.
 * Squares count on across their plain and safe names, for example Slot_10 + 2 = SecureSlot_12, and
 * Blue's start square lies one before Slot_6. The waits given to Click and Wait let animations,
 * scene loads and bot turns finish before the assertions run.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Local games in the Gameplay scene, and the rules they rest on.</summary>
    public class GameplayTests
    {
        /// <summary>Main menu → play on this phone → players slider → pass and play or bots → (rewarded video) → Gameplay.</summary>
        static Phone Game(int players, bool bots = false)
        {
            var phone = Phone.Guest().Click("PlayLocalButton");
            // The player count is set on the slider with a text command before the mode button is
            // tapped.
            phone.Player.Run("slide PlayersSlider " + players);
            // 2.5 seconds covers the scene load into Gameplay.
            return phone.Click(bots ? "VsAI_Button" : "PassAndPlayButton", 2.5f);
        }

        /// <summary>Forces every player's rolls through RollDice's test dice (0: random again).</summary>
        static void Dice(int one, int two = 0)
        {
            foreach (var dice in Object.FindObjectsOfType<RollDice>())
            {
                // A first value of 0 clears isCustomDiceNumber, which gives random rolls again.
                dice.isCustomDiceNumber = one > 0;
                // Face n is stored as enum value n - 1, so a 6 becomes 5.
                dice.customDice_1 = (RollDice.DiceNumbers)(one - 1);
                dice.customDice_2 = (RollDice.DiceNumbers)(two - 1);
            }
        }

        /// <summary>Setup: stands a chip on a square (in its colour's container on start and safe squares).</summary>
        static void Put(Phone phone, string chip, string square)
        {
            var t = phone.Get("Board/" + square).transform;
            // A square that can hold several colours has a MultipleChipsSlotDialogBox with one
            // child per colour. typeIs - 1 picks the child for the chip's colour, so typeIs counts
            // from 1. Any other square takes the chip directly as its child.
            var box = t.Find("MultipleChipsSlotDialogBox");
            phone.Get(chip).transform.SetParent(box == null ? t : box.GetChild((int)phone.Get(chip).GetComponent<ChipHandler>().typeIs - 1));
        }

        /// <summary>The square `show` prints for a chip.</summary>
        static string On(Phone phone, string chip) => Regex.Match(phone.Show(), Regex.Escape(chip) + ": chip on (\\S+)").Groups[1].Value;

        /// <summary>Blue's other three chips stand in its full house and the last comes home on a 1: Blue wins.</summary>
        static void BlueBringsTheLastChipHome(Phone phone)
        {
            // The full house lies eight steps into a colour's final stretch: Blue_7 + 1 here, and
            // Blue_5 + 3 in FullHouse_TakesOnlyAnExactCount. With the other three chips already
            // home, this move ends the game in Blue's favour, and the 3 on the other die goes
            // unused.
            Put(phone, "BlueChip(Clone)0", "Blue_7");
            for (int i = 1; i < 4; i++) Put(phone, "BlueChip(Clone)" + i, "BlueFullHouseSlot");
            Dice(1, 3);
            phone.Click("BlueDice", 1);
            Move(phone, "BlueChip(Clone)0", "Dice_1_Number");
        }

        /// <summary>
        /// A colour has the turn while the turn indicator on its HUD's profile image is active.
        /// </summary>
        static bool Turn(Phone phone, string colour) => phone.Active(colour + "PlayerHUD/ProfileImage/TurnIndicator");

        /// <summary>Taps a chip, then one of the dice numbers under it.</summary>
        static Phone Move(Phone phone, string chip, string number, float wait = 1.5f) =>
            phone.Click(chip).Click(chip + "/" + (number == "TotalNumber" ? "TotalDiceNumberDialog/" : "DiceNumberDialog/") + number, wait);

        [Fact]
        public void PassAndPlay_TwoPlayersFromTheSlider_RollReleaseMoveAndPass()
        {
            var phone = Game(2);
            Assert.Contains("--- Gameplay ---", phone.Show());
            Assert.Equal("Player 1", phone.Text("BluePlayerHUD/NameLabel"));
            Assert.Equal("Player 2", phone.Text("YellowPlayerHUD/NameLabel"));
            Assert.False(phone.Active("GreenPlayerHUD"));
            // With two players the second seat is Yellow, and its four chips begin in Yellow's
            // home slot.
            Assert.Equal(4, Regex.Matches(phone.Show(), "chip on YellowHomeSlot").Count);
            Assert.True(Turn(phone, "Blue"));

            // A 6 and a 3 with no chip out: the game applies both dice by itself. The six releases
            // BlueChip(Clone)3 onto the start square, and the three takes it on to Slot_8.
            Dice(6, 3);
            phone.Click("BlueDice", 1.5f);
            Assert.Contains("BlueDice/Dice1: image dice_6", phone.Show());
            Assert.Equal("Slot_8", On(phone, "BlueChip(Clone)3"));
            Assert.True(Turn(phone, "Yellow"));
            // The newline straight after button rules out a (disabled) suffix, so Yellow's dice
            // can now be tapped.
            Assert.Contains("YellowDice: button\n", phone.Show());
        }

        [Fact]
        public void VsBots_ThreePlayers_TheBotsRollAndMoveByThemselves()
        {
            var phone = Game(3, bots: true);
            Assert.Equal("You", phone.Text("BluePlayerHUD/NameLabel"));
            Assert.Equal("Bot 2", phone.Text("GreenPlayerHUD/NameLabel"));

            // The forced 6 and 1 apply to the bots too. Each bot releases a chip and moves it one
            // square, so Yellow's lands on Slot_23 and Green's on Slot_40.
            Dice(6, 1);
            phone.Click("BlueDice", 1.5f);
            Assert.True(Turn(phone, "Yellow"));
            // Six seconds let both bots take their turns before the board is read.
            phone.Wait(6);
            Assert.Equal("Slot_23", On(phone, "YellowChip(Clone)3"));
            Assert.Equal("Slot_40", On(phone, "GreenChip(Clone)3"));
            Assert.True(Turn(phone, "Blue"));
            Assert.Contains("BlueDice: button\n", phone.Show());
        }

        [Fact]
        public void PowerUps_DoubleSixRollsSixesForGems_ExtraChanceKeepsTheTurnOnce()
        {
            var phone = Game(2);
            // Double six sets both dice to six without a forced roll. From 1000 gems it costs 10,
            // leaving 990, and its shown price rises to 20.
            phone.Click("DoubleSixButton", 1.5f);
            Assert.Contains("BlueDice/Dice1: image dice_6", phone.Show());
            Assert.Contains("BlueDice/Dice2: image dice_6", phone.Show());
            Assert.Equal("990", phone.Text("GemsLabel/Label"));
            Assert.Equal("20", phone.Text("DoubleSixButton/Contents/BottomBar/JemBlock/GemLabel/Text"));
            // The rolled sixes are spent on BlueChip(Clone)2 before the next power-up is bought.
            phone.Click("BlueChip(Clone)2", 1.5f);

            // Extra chance costs 2 gems at its first price: 990 - 2 = 988.
            phone.Click("ExtraChanceButton");
            Assert.Equal("988", phone.Text("GemsLabel/Label"));
            Dice(4, 5);
            phone.Click("BlueDice", 1.5f);
            Move(phone, "BlueChip(Clone)2", "TotalNumber", 3);
            // The extra chance keeps the turn with Blue after the 4 + 5 total is moved. After the
            // second roll the bonus is used up, so the turn passes to Yellow.
            Assert.True(Turn(phone, "Blue"));
            phone.Click("BlueDice", 1.5f);
            Move(phone, "BlueChip(Clone)2", "TotalNumber", 3);
            Assert.True(Turn(phone, "Yellow"));
        }

        [Fact]
        public void Pause_ResumeHidesThePopUp_HomeAsksThenReturnsToLanding()
        {
            var phone = Game(2).Click("PauseButton");
            Assert.True(phone.Active("PausePanel/PopUp/ResumeButton"));
            // Turning sound off shows in Globals.gameDetails.IsSFX, and turning music off shows as
            // the Music audio source being paused.
            phone.Click("SoundToggleButton").Click("MusicToggleButton");
            Assert.False(Globals.gameDetails.IsSFX);
            Assert.Contains("Music: audio paused", phone.Show());
            phone.Click("ResumeButton", 1.5f);
            Assert.False(phone.Active("PausePanel"));

            phone.Click("PauseButton").Click("HomeButton");
            Assert.Equal("ARE YOU SURE?", phone.Text("MessageText"));
            phone.Click("NoButton");
            Assert.Contains("--- Gameplay ---", phone.Show());
            // After No the pause panel stays open, so HomeButton is tapped again directly. Yes
            // with three seconds loads the Landing scene.
            phone.Click("HomeButton").Click("YesButton", 3);
            Assert.Contains("--- Landing ---", phone.Show());
        }

        [Fact]
        public void Results_AllFourChipsHomeWins_PositionsListed_GameCounted_HomeReturnsToLanding()
        {
            var phone = Game(3);
            // One Green chip in the full house ranks Player 3 (Green) above Player 2 (Yellow),
            // whose chips are all still at home.
            Put(phone, "GreenChip(Clone)0", "GreenFullHouseSlot");
            BlueBringsTheLastChipHome(phone);

            Assert.Equal("Player 1", phone.Text("FirstPosition/UsernameText"));
            Assert.Equal("Player 3", phone.Text("Position2/UsernameText"));
            Assert.Equal("3.", phone.Text("Position3/PositionText"));
            Assert.Equal("Player 2", phone.Text("Position3/UsernameText"));
            // Three players give three positions, so the fourth row stays hidden.
            Assert.False(phone.Active("Position4"));
            // The finished pass-and-play game is counted as one Lose in the saved profile, whereas
            // the bot game below records a win.
            Assert.Equal(1, Phone.Find<DatabaseManager>().ReadTable<PlayerProfile>().Single().Lose);
            phone.Click("WiningHomeButton", 3);
            Assert.Contains("--- Landing ---", phone.Show());
        }

        [Fact]
        public void Results_YouBeatTheBots_TheWinIsSavedAndPaid()
        {
            var phone = Game(2, bots: true);
            // The coins are read before the game so the payout can be checked as a difference: the
            // win adds twice Globals.betAmount.
            int coins = Globals.profileDetails.Coins;
            BlueBringsTheLastChipHome(phone);

            Assert.Equal("You", phone.Text("FirstPosition/UsernameText"));
            var saved = Phone.Find<DatabaseManager>().ReadTable<PlayerProfile>().Single();
            Assert.Equal((1, 0, coins + 2 * Globals.betAmount), (saved.Wins, saved.Lose, saved.Coins));
        }

        [Fact]
        public void Release_ASixFreesAChip_ADoubleSixFreesTwo()
        {
            var phone = Game(2);
            // A double six frees two chips. The first, chip 3, is released by itself; the second
            // is the chip the player taps, here chip 0.
            Dice(6, 6);
            phone.Click("BlueDice", 1.5f);
            Assert.Equal("BlueStartSlot", On(phone, "BlueChip(Clone)3"));
            phone.Click("BlueChip(Clone)0", 1);
            Assert.Equal("BlueStartSlot", On(phone, "BlueChip(Clone)0"));

            // With chips out, a six lets the player free a chip of their choice.
            Dice(6, 2);
            // With chips 3 and 0 out, the six frees the tapped chip 1, leaving three chips on the
            // start square. The two then moves chip 1 from the start square to Slot_7.
            phone.Click("BlueDice", 1.5f).Click("BlueChip(Clone)1", 1);
            Assert.Equal(3, Regex.Matches(phone.Show(), "chip on BlueStartSlot").Count);
            Move(phone, "BlueChip(Clone)1", "Dice_2_Number");
            Assert.Equal("Slot_7", On(phone, "BlueChip(Clone)1"));
        }

        [Fact]
        public void Move_ByOneDie_ThenTheOther_OrByTheTotal()
        {
            var phone = Game(2);
            Put(phone, "BlueChip(Clone)0", "Slot_7");
            Dice(2, 3);
            // From Slot_7 the chip offers each die and their total, 2 + 3 = 5.
            phone.Click("BlueDice", 1.5f).Click("BlueChip(Clone)0");
            Assert.Contains("Dice_1_Number: button \"2\"", phone.Show());
            Assert.Contains("Dice_2_Number: button \"3\"", phone.Show());
            Assert.Contains("TotalNumber: button \"5\"", phone.Show());
            Move(phone, "BlueChip(Clone)0", "Dice_1_Number");
            Assert.Equal("Slot_9", On(phone, "BlueChip(Clone)0"));
            // Once one die is spent the total button is gone, and the 3 takes the chip from Slot_9
            // to SecureSlot_12.
            phone.Click("BlueChip(Clone)0");
            Assert.False(phone.Active("BlueChip(Clone)0/TotalDiceNumberDialog"));
            Move(phone, "BlueChip(Clone)0", "Dice_2_Number");
            Assert.Equal("SecureSlot_12", On(phone, "BlueChip(Clone)0"));

            // Yellow, with no chip out, only passes the turn back. The 4 and 1 then move Blue by
            // the total of 5, from 12 to SecureSlot_17.
            phone.Click("YellowDice", 1.5f);
            Dice(4, 1);
            phone.Click("BlueDice", 1.5f);
            Move(phone, "BlueChip(Clone)0", "TotalNumber");
            Assert.Equal("SecureSlot_17", On(phone, "BlueChip(Clone)0"));
        }

        [Fact]
        public void Capture_OnAPlainSquare_WalksTheChipHomeBackwards_AndTheMoverGoesOn()
        {
            var phone = Game(2);
            Put(phone, "BlueChip(Clone)0", "Slot_10");
            Put(phone, "YellowChip(Clone)0", "Slot_13");
            Dice(3, 4);
            phone.Click("BlueDice", 1.5f);
            // The 3 lands the chip from Slot_10 on Yellow's chip at Slot_13. The captured chip is
            // caught partway through its walk back, on a square numbered 1 to 12.
            Move(phone, "BlueChip(Clone)0", "Dice_1_Number", 1);
            Assert.Equal("Slot_13", On(phone, "BlueChip(Clone)0"));
            Assert.InRange(int.Parse(On(phone, "YellowChip(Clone)0").Split('_')[1]), 1, 12);

            // After five seconds the walk has ended in Yellow's home slot, and Blue, still holding
            // the 4, goes on: 13 + 4 = SecureSlot_17.
            phone.Wait(5);
            Assert.Equal("YellowHomeSlot", On(phone, "YellowChip(Clone)0"));
            Assert.True(Turn(phone, "Blue"));
            Move(phone, "BlueChip(Clone)0", "Dice_2_Number");
            Assert.Equal("SecureSlot_17", On(phone, "BlueChip(Clone)0"));
        }

        [Fact]
        public void SafeAndStartSquares_ProtectFromCapture()
        {
            var phone = Game(2);
            Put(phone, "BlueChip(Clone)0", "Slot_10");
            Put(phone, "YellowChip(Clone)0", "SecureSlot_12");
            Put(phone, "YellowChip(Clone)1", "BlueStartSlot");
            Dice(2, 6);
            // The 6 frees chip 1 onto BlueStartSlot, where a Yellow chip stands, and the 2 takes
            // chip 0 from Slot_10 onto SecureSlot_12, where another one stands.
            phone.Click("BlueDice", 1.5f).Click("BlueChip(Clone)1", 1);
            Move(phone, "BlueChip(Clone)0", "Dice_1_Number");
            Assert.Equal("BlueStartSlot", On(phone, "BlueChip(Clone)1"));
            Assert.Equal("SecureSlot_12", On(phone, "BlueChip(Clone)0"));
            Assert.Equal("BlueStartSlot", On(phone, "YellowChip(Clone)1"));
            Assert.Equal("SecureSlot_12", On(phone, "YellowChip(Clone)0"));
            // Neither Yellow chip is captured. Without the extra move a capture gives, the turn
            // passes.
            Assert.True(Turn(phone, "Yellow"));
        }

        [Fact]
        public void FullHouse_TakesOnlyAnExactCount()
        {
            var phone = Game(2);
            Put(phone, "BlueChip(Clone)0", "Blue_5");
            // From Blue_5 only an exact 3 reaches the full house. The 4, the 5 and their total of
            // 9 all overshoot, and without a six no chip can be released, so the turn passes.
            Dice(4, 5);
            phone.Click("BlueDice", 1.5f);
            Assert.True(Turn(phone, "Yellow"));

            // Yellow's roll passes the turn back to Blue.
            phone.Click("YellowDice", 1.5f);
            Dice(3, 6);
            phone.Click("BlueDice", 1.5f).Click("BlueChip(Clone)0");
            // With a 3 and a 6 the chip offers only the 3, because the 6 and the total of 9
            // overshoot.
            Assert.Contains("Dice_1_Number: button \"3\"", phone.Show());
            Assert.False(phone.Active("BlueChip(Clone)0/DiceNumberDialog/Dice_2_Number"));
            Assert.False(phone.Active("BlueChip(Clone)0/TotalDiceNumberDialog"));
            Move(phone, "BlueChip(Clone)0", "Dice_1_Number");
            Assert.Equal("BlueFullHouseSlot", On(phone, "BlueChip(Clone)0"));
            // The six left over frees a chip, which stays on the start square: no die is left.
            Assert.Equal("BlueStartSlot", On(phone, "BlueChip(Clone)3"));

            // While another chip moves, a chip on its final stretch offers no numbers.
            Put(phone, "BlueChip(Clone)1", "Blue_1");
            Dice(1, 2);
            phone.Click("BlueDice", 1.5f).Click("BlueChip(Clone)3").Click("BlueChip(Clone)3/TotalDiceNumberDialog/TotalNumber").Click("BlueChip(Clone)1");
            Assert.False(phone.Active("BlueChip(Clone)1/DiceNumberDialog"));
        }

        [Fact]
        public void TurnBonus_ForADoubleSix_AndForReachingTheFullHouse()
        {
            var phone = Game(2);
            Put(phone, "BlueChip(Clone)0", "Blue_5");
            Put(phone, "BlueChip(Clone)1", "Blue_6");
            Put(phone, "BlueChip(Clone)2", "BlueFullHouseSlot");
            Put(phone, "BlueChip(Clone)3", "BlueFullHouseSlot");
            // All four chips are placed, so none can be released, and a six takes no chip into the
            // full house. Only the bonus for the double remains.
            Dice(6, 6);
            phone.Click("BlueDice", 1);
            Assert.Contains("TURN BONUS!", phone.Show());
            Assert.True(Turn(phone, "Blue"));

            Dice(1, 2);
            phone.Click("BlueDice", 1.5f);
            // The 2 takes Blue_6 into the full house, since 6 + 2 = 8, which earns another turn.
            // The 1 moves Blue_5 to Blue_6.
            Move(phone, "BlueChip(Clone)1", "Dice_2_Number");
            Move(phone, "BlueChip(Clone)0", "Dice_1_Number");
            Assert.True(Turn(phone, "Blue"));
            // With a 3 and a 4, the chip on Blue_6 needs exactly 2, so nothing can move and the
            // turn passes.
            Dice(3, 4);
            phone.Click("BlueDice", 1.5f);
            Assert.True(Turn(phone, "Yellow"));
        }

        [Fact]
        public void Turn_PassesBlueYellowGreenRed_OverTwoThreeAndFourPlayers()
        {
            var colours = new[] { "Blue", "Yellow", "Green", "Red" };
            foreach (var players in new[] { 2, 3, 4 })
            {
                var phone = Game(players);
                // A 1 and a 2 release nothing, so every roll only passes the turn.
                Dice(1, 2);
                for (int i = 1; i <= players; i++)
                {
                    phone.Click(colours[i - 1] + "Dice", 1.5f);
                    // i % players wraps the last colour back to Blue: with three players, Green's
                    // roll (i = 3) gives colours[0].
                    Assert.True(Turn(phone, colours[i % players]));
                }
            }
        }

        [Fact]
        public void PowerUpPrices_RiseWithEachUse_AndShortGemsDisableTheButtons()
        {
            var phone = Game(2);
            Dice(1, 2);
            // Extra chance costs 2, then 4, then 6: 1000 - 2 = 998, 998 - 4 = 994, 994 - 6 = 988.
            // Each bought roll of 1 and 2 keeps the turn with Blue.
            foreach (var (price, left) in new[] { ("2", "998"), ("4", "994"), ("6", "988") })
            {
                Assert.Equal(price, phone.Text("ExtraChanceButton/Contents/BottomBar/JemBlock/GemLabel/Text"));
                phone.Click("ExtraChanceButton").Click("BlueDice", 1.5f);
                Assert.Equal(left, phone.Text("GemsLabel/Label"));
            }
            // With 988 gems left, the newline straight after button shows the button is still
            // enabled.
            Assert.Contains("ExtraChanceButton: button\n", phone.Show());
            // Seven gems is below the next extra-chance price of 8 and the double-six price of at
            // least 10. The short wait lets both buttons refresh to disabled.
            Globals.profileDetails.Gems = 7;
            phone.Wait(0.1f);
            Assert.Contains("DoubleSixButton: button (disabled)", phone.Show());
            Assert.Contains("ExtraChanceButton: button (disabled)", phone.Show());
        }
    }
}
