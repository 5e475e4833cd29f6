// Stand-in for the Gameplay scene file: the board (68-square ring, start and safe
// squares, home columns, houses), one chip prefab per colour, four player HUDs, the pause, results
// and HUD panels, shop and message box, and the game's handlers, with the paths the scripts read.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Colour = Globals.ChipColorType;

namespace UnityPlayer
{
    static partial class Scenes
    {
        static readonly string[] Colours = { "Blue", "Yellow", "Green", "Red" };

        static void Gameplay()
        {
            Kit.Root("DatabaseManager").AddComponent<DatabaseManager>();
            var managers = Kit.Root("Managers");
            var music = Kit.Root("Music");
            var logic = Kit.Root("PTP_GAMELOGIC");
            var canvas = Kit.Root("Canvas");

            var board = Kit.At(canvas, "Board");
            board.AddComponent<Button>();
            board.AddComponent<ButtonController>();
            board.AddComponent<OutsiteClickHandler>();
            Kit.Button(canvas, "BG1");
            Kit.Button(canvas, "BG2");
            var game = managers.AddComponent<GameHandler>();
            Board(board, game);

            var players = Kit.At(canvas, "Players");
            game.playersHUD = Colours.Select((c, i) => PlayerHUD(players, c, (Colour)(i + 1))).ToArray();
            game.chipTypes = Colours.Select((c, i) => Chip(c, (Colour)(i + 1))).ToArray();

            var hud = Kit.At(canvas, "HUD");
            foreach (var label in new[] { "GemsLabel", "CoinsLabel" })
            {
                Kit.Button(hud, "BlockFirst/" + label);
                Kit.Text(hud, "BlockFirst/" + label + "/Label", "0");
            }
            foreach (var powerUp in new[] { "DoubleSixButton", "ExtraChanceButton" })
            {
                Kit.Button(hud, "BlockSecond/" + powerUp);
                Kit.Image(Kit.Hidden(Kit.At(hud, "BlockSecond/" + powerUp + "/DisableImage")), "disabled");
                Kit.Text(hud, "BlockSecond/" + powerUp + "/Contents/BottomBar/JemBlock/GemLabel/Text", "");
            }
            Kit.Button(canvas, "PauseButton", "Pause");

            var pausePanel = Kit.Hidden(Kit.At(canvas, "PausePanel"));
            var popUp = Kit.At(pausePanel, "PopUp");
            popUp.AddComponent<Animator>();
            popUp.AddComponent<AnimationEventHandler>();
            Kit.Toggle(popUp, "MusicToggleButton", true);
            Kit.Toggle(popUp, "SoundToggleButton", true);
            Kit.Button(popUp, "ResumeButton", "Resume");
            Kit.Button(popUp, "HomeButton", "Home");

            var winningPanel = Kit.Hidden(Kit.At(canvas, "WinningPanel"));
            var list = Kit.At(winningPanel, "WinningPopUp/PlayersListPanel");
            for (int i = 0; i < 4; i++)
            {
                var row = Kit.At(list, i == 0 ? "FirstPosition" : "Position" + (i + 1));
                var position = Kit.Text(row, "PositionText", "1.").gameObject;
                Kit.Image(Kit.At(row, "ProfileImageBG"), null);
                Kit.Text(row, "UsernameText", "");
                if (i > 0) { position.SetActive(false); row.SetActive(false); }
            }
            Kit.Button(winningPanel, "WinningPopUp/WiningHomeButton", "Home");

            var effects = Kit.At(canvas, "Effects");
            var shopPanel = Kit.Hidden(Kit.At(canvas, "ShopPanel"));
            var messageBox = Kit.Hidden(Kit.At(canvas, "MessageBoxPanel"));
            var loadingPanel = Kit.Hidden(Kit.At(canvas, "LoadingPanel"));
            Shop(shopPanel, managers.AddComponent<InAppPurchaseHandler>());
            MessageBox(messageBox);
            Kit.Text(loadingPanel, "Text", "LOADING...");

            Music(music, "game_music");

            var sounds = managers.AddComponent<GameplaySoundHandler>();
            sounds.audioclipSet = new[] { "chip_move", "dice_roll", "power_up", "my_turn", "go_to_jail", "free_from_jail", "win", "lose", "full_house" }
                .Select(n => Kit.Clip(n, 1)).ToArray();
            sounds.audioClipObjectPrefab = Kit.Prefab("AudioClip");
            sounds.audioClipObjectPrefab.AddComponent<AudioSource>();
            sounds.audioClipObjectPrefab.AddComponent<AudioClipHandler>();

            var gifts = managers.AddComponent<GiftHandler>();
            gifts.giftPrefab = Effect("SendingGift", 4.5f);
            Kit.Image(Kit.At(gifts.giftPrefab, "Icon"), null);
            gifts.giftParent = effects.transform;
            gifts.giftSprites = Kit.Sprites(Enum.GetNames(typeof(GiftHandler.Gifts)).Select(n => "gift_" + n.ToLower()).ToArray());

            managers.AddComponent<ApiController>();
            managers.AddComponent<ProfilePlayer>();
            managers.AddComponent<InGameGifts>();
            logic.AddComponent<PTP_GAMELOGIC>();
            logic.AddComponent<PTP_TurnManager>();

            var ui = managers.AddComponent<GameUI_Handler>();
            foreach (var (field, value) in new (string, object)[] { ("pausePanel", pausePanel), ("winningPanel", winningPanel),
                ("turnBonusLabel", Effect("TurnBonusLabel", 1.5f, "TURN BONUS!")), ("messageBoxPanel", messageBox),
                ("messageLabel", Effect("MessageLabel", 3, "")), ("HUD_Panel", hud), ("shopPanel", shopPanel), ("loadingPanel", loadingPanel),
                ("doubleSixPowerUpIndicator", Effect("DoubleSixPowerUp", 2.5f)), ("extraChancePowerUpIndicator", Effect("ExtraChancePowerUp", 2.5f)),
                ("inGameEffectsParent", effects.transform), ("playerIconBG", Kit.Sprites(Colours.Select(c => "player_" + c.ToLower()).ToArray())) })
                Kit.Set(ui, field, value);
            var common = managers.AddComponent<CommonUI_Handler>();
            Kit.Set(common, "shopPanel", shopPanel);
            Kit.Set(common, "messageBoxPanel", messageBox);
        }

        /// <summary>An effect prefab that removes itself when its clip ends (a label when text is given).</summary>
        static GameObject Effect(string name, float clip, string text = null)
        {
            var prefab = Kit.Prefab(name);
            prefab.AddComponent<Animator>().clipLength = clip;
            prefab.AddComponent<AnimationEventHandler>();
            if (text != null) Kit.Text(prefab, text);
            else Kit.Image(prefab, name);
            return prefab;
        }

        /// <summary>The ring, start and safe squares, home columns, full houses and houses, linked.</summary>
        static void Board(GameObject board, GameHandler game)
        {
            int[] starts = { 5, 22, 39, 56 }, turns = { 68, 17, 34, 51 }, safe = { 12, 17, 29, 34, 46, 51, 63, 68 };
            var ring = new Transform[69];
            for (int n = 1; n <= 68; n++)
            {
                int s = Array.IndexOf(starts, n);
                ring[n] = Kit.At(board, s >= 0 ? Colours[s] + "StartSlot" : safe.Contains(n) ? "SecureSlot_" + n : "Slot_" + n).transform;
                if (s < 0 && !safe.Contains(n)) continue;
                ring[n].gameObject.AddComponent<MultipleChipHandler>();
                var box = Kit.At(ring[n].gameObject, "MultipleChipsSlotDialogBox");
                box.AddComponent<HorizontalLayoutGroup>();
                foreach (var c in Colours) Kit.At(box, "ChipsContainer" + c);
                Kit.At(ring[n].gameObject, "DialogBoxImg");
                foreach (var c in Colours) Kit.At(ring[n].gameObject, "MultipleChipIndicator/" + c);
            }
            var houses = new Transform[4][];
            for (int c = 0; c < 4; c++)
            {
                var column = Enumerable.Range(1, 7).Select(k => Kit.At(board, Colours[c] + "_" + k)).ToList();
                var full = Kit.At(board, Colours[c] + "FullHouseSlot");
                Kit.Text(Kit.Hidden(Kit.At(full, "ChipCount")), "Value", "");
                column.Add(full);
                for (int k = 0; k < 8; k++)
                    Link(column[k], k < 7 ? column[k + 1].transform : null, null, null, (Colour)(c + 1));
                houses[c] = Enumerable.Range(0, 4).Select(_ => Link(House(board, Colours[c] + "HomeSlot"), ring[starts[c]], null, null, Colour.DEFAULT)).ToArray();
            }
            for (int n = 1; n <= 68; n++)
            {
                int t = Array.IndexOf(turns, n);
                var turn = t >= 0 ? board.transform.Find(Colours[t] + "_1") : null;
                var box = ring[n].Find("MultipleChipsSlotDialogBox");
                foreach (var square in new[] { ring[n] }.Concat(box == null ? new Transform[0] : box.Cast<Transform>()))
                    Link(square.gameObject, ring[n % 68 + 1], ring[(n + 66) % 68 + 1], turn, Colour.DEFAULT);
            }
            game.bluePlayerHouses = houses[0];
            game.yellowPlayerHouses = houses[1];
            game.greenPlayerHouses = houses[2];
            game.redPlayerHouses = houses[3];
        }

        /// <summary>A new house square (the four of a colour share one name).</summary>
        static GameObject House(GameObject board, string name)
        {
            var house = new GameObject(name, typeof(RectTransform));
            house.transform.SetParent(board.transform, false);
            return house;
        }

        static Transform Link(GameObject square, Transform next, Transform previous, Transform turn, Colour type)
        {
            var slot = square.AddComponent<Slot>();
            slot.nextSloat = next;
            slot.previousSloat = previous;
            slot.turnSloat = turn;
            slot.typeIs = type;
            return square.transform;
        }

        /// <summary>A player's HUD: profile image (0), dice (1), name, rolling dice, gift button, team icon (A on
        /// the first two seats, B on the others, as GameHandler forms the teams).</summary>
        static GameObject PlayerHUD(GameObject players, string c, Colour type)
        {
            var hud = Kit.Hidden(Kit.At(players, c + "PlayerHUD"));
            Kit.Image(Kit.At(hud, "ProfileImage/TurnIndicator"), "turn");
            Kit.Text(Kit.Hidden(Kit.At(hud, "ProfileImage/TimerLabel")), "");
            var dice = Kit.Button(hud, c + "Dice", null, false).gameObject;
            var roll = dice.AddComponent<RollDice>();
            roll.typeIs = type;
            Kit.Set(roll, "diceSet", Kit.Sprites("dice_1", "dice_2", "dice_3", "dice_4", "dice_5", "dice_6"));
            Kit.Set(roll, "diceEnableColor", Color.white);
            Kit.Set(roll, "diceDisableColor", Color.gray);
            Kit.Image(Kit.At(dice, "Dice1"), null);
            Kit.Image(Kit.At(dice, "Dice2"), null);
            Kit.Text(hud, "NameLabel", "");
            Kit.Image(Kit.Hidden(Kit.At(hud, "AnimatedDice")), "dice_rolling");
            Kit.Hidden(Kit.Button(hud, "GiftBoxButton").gameObject);
            Kit.Image(Kit.Hidden(Kit.At(hud, "TeamIcon")), type <= Colour.YELLOW ? "team_a" : "team_b");
            return hud;
        }

        /// <summary>A chip prefab: turn indicator (0), ChipCount/Value, dice dialog (2), total box (3).</summary>
        static GameObject Chip(string c, Colour type)
        {
            var chip = Kit.Prefab(c + "Chip");
            var handler = chip.AddComponent<ChipHandler>();
            handler.typeIs = type;
            Kit.Set(handler, "flipDialogBoxSprite", Sprite.Create("dialog_flip"));
            Kit.Set(handler, "flipTotalDialogBoxSprite", Sprite.Create("total_flip"));
            chip.AddComponent<Button>();
            Kit.Image(chip, c.ToLower() + "_chip");
            Kit.Image(Kit.Hidden(Kit.At(chip, "TurnIndicator")), "chip_turn");
            Kit.Text(Kit.Hidden(Kit.At(chip, "ChipCount")), "Value", "");
            foreach (var (box, buttons) in new[] { ("DiceNumberDialog", new[] { "Dice_1_Number", "Dice_2_Number" }), ("TotalDiceNumberDialog", new[] { "TotalNumber" }) })
            {
                var dialog = Kit.Hidden(Kit.At(chip, box));
                Kit.Image(dialog, box == "DiceNumberDialog" ? "dialog" : "total");
                dialog.AddComponent<HorizontalLayoutGroup>();
                foreach (var b in buttons) Kit.Button(dialog, b, "", false);
            }
            return chip;
        }
    }
}
