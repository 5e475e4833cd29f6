// Stand-in for the Landing scene file: menus, accounts, profile, leaderboard, shop, betting and
// private tables, with the paths the scripts look up and the inspector's wiring of the buttons.
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace UnityPlayer
{
    static partial class Scenes
    {
        static readonly (GiftHandler.Gifts gift, int cost)[] GiftPrices =
        {
            (GiftHandler.Gifts.BASEBALL_CAP, 100), (GiftHandler.Gifts.BIG_ROSE, 150), (GiftHandler.Gifts.BOWL, 50),
            (GiftHandler.Gifts.CAT, 200), (GiftHandler.Gifts.CIGGARATE, 50), (GiftHandler.Gifts.COFFEE, 50),
            (GiftHandler.Gifts.DONKEY, 200), (GiftHandler.Gifts.DOUBLE_ROSE, 100), (GiftHandler.Gifts.COWBOY_HAT, 150),
            (GiftHandler.Gifts.HEART, 100), (GiftHandler.Gifts.LION, 500), (GiftHandler.Gifts.MONKEY, 250),
            (GiftHandler.Gifts.PIRATES_FLAG, 300), (GiftHandler.Gifts.PRINCESS_CROWN, 2000), (GiftHandler.Gifts.SINGLE_ROSE, 50),
            (GiftHandler.Gifts.SAND_CLOCK, 100), (GiftHandler.Gifts.DANGER_SYMBOL, 100), (GiftHandler.Gifts.SKULL_HEAD, 150),
            (GiftHandler.Gifts.SLEEPERS, 50), (GiftHandler.Gifts.TEA_CUP, 50), (GiftHandler.Gifts.TURKISH_CAP, 150),
        };

        static void Landing()
        {
            Kit.Root("DatabaseManager").AddComponent<DatabaseManager>();
            Kit.Root("InitializeDB").AddComponent<InitializeDB_Classes>();
            var managers = Kit.Root("Managers");
            var music = Kit.Root("Music");
            var canvas = Kit.Root("Canvas");

            var landingPanel = Kit.At(canvas, "LandingPanel");
            var mainMenuPanel = Kit.Hidden(Kit.At(canvas, "MainMenuPanel"));
            var loginPanel = Kit.Hidden(Kit.At(canvas, "LoginPanel"));
            var registrationPanel = Kit.Hidden(Kit.At(canvas, "RegistrationPanel"));
            var playerNumberPanel = Kit.Hidden(Kit.At(canvas, "PlayerNumberSelectionPanel"));
            var profilePanel = Kit.Hidden(Kit.At(canvas, "ProfilePanel"));
            var leaderboardPanel = Kit.Hidden(Kit.At(canvas, "LeaderboardPanel"));
            var bettingPanel = Kit.Hidden(Kit.At(canvas, "BettingPanel"));
            var sharePanel = Kit.Hidden(Kit.At(canvas, "PrivateTableCodeSharePanel"));
            var enterPanel = Kit.Hidden(Kit.At(canvas, "PrivateTableCodeEnterPanel"));
            var statusPanel = Kit.Hidden(Kit.At(canvas, "MultiplayerStatusPanel"));
            var shopPanel = Kit.Hidden(Kit.At(canvas, "ShopPanel"));
            var messageBox = Kit.Hidden(Kit.At(canvas, "MessageBoxPanel"));
            var loadingPanel = Kit.Hidden(Kit.At(canvas, "LoadingPanel"));

            // Landing panel
            Kit.Button(landingPanel, "PlayAsGuestButton", "Play as Guest");
            Kit.Closes(Kit.Opens(Kit.Button(landingPanel, "LoginButton", "Log in", false), loginPanel), landingPanel);
            Kit.Closes(Kit.Opens(Kit.Button(landingPanel, "RegisterButton", "Register", false), registrationPanel), landingPanel);
            var guestWarning = Kit.At(landingPanel, "GuestWarningMessageLabel");
            Kit.Text(guestWarning, "A guest's progress stays on this phone only.");

            // Log in and register
            var login = Kit.Button(loginPanel, "PopUp/LoginSubmitButton", "Log in", false).gameObject.AddComponent<LoginPlayer>();
            Kit.Set(login, "userNameOrEmail", Kit.Input(loginPanel, "PopUp/LoginUserNameField"));
            Kit.Set(login, "password", Kit.Input(loginPanel, "PopUp/LoginPasswordField"));
            Kit.Opens(Kit.Closes(Kit.Button(loginPanel, "PopUp/LoginCloseButton", "X", false), loginPanel), landingPanel);
            var register = Kit.Button(registrationPanel, "PopUp/RegisterSubmitButton", "Register", false).gameObject.AddComponent<RegisterPlayer>();
            Kit.Set(register, "userName", Kit.Input(registrationPanel, "PopUp/RegisterUserNameField"));
            Kit.Set(register, "password", Kit.Input(registrationPanel, "PopUp/RegisterPasswordField"));
            Kit.Set(register, "confirmPassword", Kit.Input(registrationPanel, "PopUp/RegisterConfirmPasswordField"));
            Kit.Opens(Kit.Closes(Kit.Button(registrationPanel, "PopUp/RegisterCloseButton", "X", false), registrationPanel), landingPanel);

            // Main menu
            Kit.Button(mainMenuPanel, "ProfileBlock/ProfileButton");
            Kit.Text(mainMenuPanel, "ProfileBlock/ProfileButton/Label", "");
            Kit.Button(mainMenuPanel, "ProfileBlock/HUD/CoinsLabel");
            Kit.Text(mainMenuPanel, "ProfileBlock/HUD/CoinsLabel/Label", "0");
            Kit.Button(mainMenuPanel, "ProfileBlock/HUD/GemsLabel");
            Kit.Text(mainMenuPanel, "ProfileBlock/HUD/GemsLabel/Label", "0");
            var settings = Kit.Button(mainMenuPanel, "OtherButtonsOptions/SettingsButton").gameObject;
            var gear = Kit.At(settings, "Gear").AddComponent<Animator>();
            var content = Kit.At(settings, "Pnl_Mask/Pnl_Content").AddComponent<Animator>();
            gear.SetBool("isHidden", true);
            content.SetBool("isHidden", true);
            var animatorManager = managers.AddComponent<AnimatorManager>();
            animatorManager.contentPanel = content;
            animatorManager.gearImg = gear;
            Kit.Toggle(settings, "Pnl_Mask/Pnl_Content/MusicToggleButton", true);
            Kit.Toggle(settings, "Pnl_Mask/Pnl_Content/SoundToggleButton", true);
            Kit.Button(mainMenuPanel, "OtherButtonsOptions/StoreButton", "Store");
            Kit.Button(mainMenuPanel, "OtherButtonsOptions/LeaderboardButton", "Leaderboard");
            Kit.Button(mainMenuPanel, "OtherButtonsOptions/RewardedVideoAddButton", "Free coins");
            Kit.Button(mainMenuPanel, "OtherButtonsOptions/ResetDatabaseButton", "Reset");
            Kit.Button(mainMenuPanel, "OtherButtonsOptions/AppVersionButton", "Version", false).gameObject.AddComponent<AppVersionControl>();
            Kit.Opens(Kit.Button(mainMenuPanel, "PlayButtons/PlayLocalButton", "Play on this phone", false), playerNumberPanel);
            Kit.Button(mainMenuPanel, "PlayButtons/PlayOnlineButton", "Play online");
            Kit.Button(mainMenuPanel, "PlayButtons/TeamUpButton", "Team up");
            Kit.Button(mainMenuPanel, "PlayButtons/PrivateTableButton", "Private table");

            // Number of players for the games on this phone
            var slider = Kit.At(playerNumberPanel, "PopUp/PlayersSlider").AddComponent<Slider>();
            slider.minValue = 2;
            slider.maxValue = 4;
            slider.wholeNumbers = true;
            slider.value = 2;
            Kit.Set(slider.gameObject.AddComponent<SliderText>(), "_text", Kit.Text(playerNumberPanel, "PopUp/PlayersSlider/Value", "2"));
            Kit.Button(playerNumberPanel, "PopUp/PassAndPlayButton", "Pass and play");
            Kit.Button(playerNumberPanel, "PopUp/VsAI_Button", "Against bots");
            Kit.Closes(Kit.Button(playerNumberPanel, "PopUp/CloseButton", "X", false), playerNumberPanel);

            // Profile
            foreach (var field in new[] { "UsernameField", "EmailField", "WinsField", "LoseField", "RankField" })
                Kit.Text(profilePanel, "PopUp/PlayerDetails/" + field + "/ValueText", "");
            var logout = managers.AddComponent<LogoutPlayer>();
            Kit.Wire(Kit.Button(profilePanel, "PopUp/LogoutButton", "Logout", false), logout, "ShowAreYouSurePopUp");
            var getLoggedIn = Kit.Button(profilePanel, "PopUp/GetLoggedIn", "Log in to keep your progress", false);
            Kit.Closes(Kit.Closes(Kit.Opens(getLoggedIn, loginPanel), profilePanel), mainMenuPanel);
            Kit.Closes(Kit.Button(profilePanel, "PopUp/CloseButton", "X", false), profilePanel);

            // Leaderboard, with the row prefab
            var header = Kit.At(leaderboardPanel, "PopUpParent/PopUp/PlayersListPanel/Header");
            Kit.Text(Kit.At(header, "Name"), "PLAYER");
            Kit.Text(Kit.At(header, "Value"), "WINS");
            Kit.Closes(Kit.Button(leaderboardPanel, "PopUpParent/PopUp/CloseButton", "X", false), leaderboardPanel);
            var row = Kit.Prefab("LeaderboardLabel");
            Kit.Image(row, "leaderboard_row");
            row.AddComponent<Animator>().enabled = false;
            Kit.Text(Kit.At(row, "Name"));
            Kit.Text(Kit.At(row, "Value"));

            // Betting and private tables
            Kit.Text(bettingPanel, "PopUp/Heading/Text", "");
            Kit.Button(bettingPanel, "PopUp/Content/SetAmountBlock/MinusButton", "-");
            Kit.Text(bettingPanel, "PopUp/Content/SetAmountBlock/AmountLabel", "");
            Kit.Button(bettingPanel, "PopUp/Content/SetAmountBlock/PlusButton", "+");
            Kit.Button(bettingPanel, "PopUp/Content/Buttons_Container/PlayButton", "Play");
            Kit.Button(bettingPanel, "PopUp/Content/Buttons_Container/JoinRoomButton", "Join");
            Kit.Button(bettingPanel, "PopUp/Content/Buttons_Container/CreateRoomButton", "Create");
            Kit.Closes(Kit.Button(bettingPanel, "PopUp/CloseButton", "X", false), bettingPanel);
            Kit.Text(sharePanel, "PopUp/Content/LabelBox/Label", "");
            Kit.Button(sharePanel, "PopUp/Content/TableCodeShareButton", "Share");
            Kit.Button(sharePanel, "PopUp/Content/StartPrivateTableButton", "Start");
            Kit.Button(sharePanel, "PopUp/PrivateModeCloseButton", "X");
            Kit.Input(enterPanel, "PopUp/Content/CodeInputField");
            Kit.Button(enterPanel, "PopUp/Content/JoinPrivateTableButton", "Join");
            Kit.Button(enterPanel, "PopUp/PrivateModeCloseButton", "X");

            // Online status
            var players = Kit.At(statusPanel, "PopUp/ConnectedPlayersPop");
            for (int i = 1; i <= 4; i++) Kit.Text(Kit.Hidden(Kit.At(players, "Seat" + i + "/Player")), "NameLabel", "");
            Kit.Image(Kit.At(players, "AnimatedDice"), "dice_rolling");
            Kit.Text(statusPanel, "PopUp/FotterBlock/ConnectionStatusLabel", "");
            Kit.Text(statusPanel, "PopUp/FotterBlock/TimerLabel", "");
            Kit.Button(statusPanel, "PopUp/DissconnectButton", "Disconnect");

            var iap = managers.AddComponent<InAppPurchaseHandler>();
            Shop(shopPanel, iap);
            MessageBox(messageBox);
            Kit.Text(loadingPanel, "Text", "LOADING...");

            Music(music, "menu_music");

            managers.AddComponent<ApiController>();
            managers.AddComponent<ProfilePlayer>();
            managers.AddComponent<InGameGifts>();
            managers.AddComponent<Leaderboard>();
            managers.AddComponent<AdMobAdsHandler>();
            var ui = managers.AddComponent<UI_Handler>();
            foreach (var (field, panel) in new[] { ("messageBoxPanel", messageBox), ("landingPanel", landingPanel), ("loginPanel", loginPanel),
                ("registrationPanel", registrationPanel), ("mainMenuPanel", mainMenuPanel), ("profilePanel", profilePanel), ("loadingPanel", loadingPanel),
                ("leaderboardPanel", leaderboardPanel), ("leaderboardLabelPrefab", row), ("multiplayerStatusPanel", statusPanel),
                ("playerNumberSelectionPanel", playerNumberPanel), ("bettingPanel", bettingPanel), ("shopPanel", shopPanel),
                ("privateTableCodeSharePanel", sharePanel), ("privateTableCodeEnterPanel", enterPanel),
                ("mp_connectionHandler", ConnectionHandlerPrefab()), ("mp_gamehandler", GameHandlerPrefab()) })
                Kit.Set(ui, field, panel);
            Kit.Set(ui, "minimumBetAmount", 50);
            var common = managers.AddComponent<CommonUI_Handler>();
            Kit.Set(common, "shopPanel", shopPanel);
            Kit.Set(common, "messageBoxPanel", messageBox);
            var landing = managers.AddComponent<Landing>();
            Kit.Set(landing, "landingPanel", landingPanel);
            Kit.Set(landing, "mainMenuPanel", mainMenuPanel);
            Kit.Set(landing, "guestWarningMessageLabel", guestWarning);
        }

        /// <summary>The shop panel that CommonUI_Handler and ButtonController read, in both scenes.</summary>
        static void Shop(GameObject shopPanel, InAppPurchaseHandler iap)
        {
            var box = Kit.At(shopPanel, "BoxParent/Box");
            Kit.Text(box, "StoreTitle", "COINS STORE");
            Kit.Closes(Kit.Button(box, "CloseButton", "X", false), shopPanel);
            var group = Kit.At(box, "Content/ToggleGroup").AddComponent<ToggleGroup>();
            Kit.Toggle(box, "Content/ToggleGroup/CoinsToggle", true, group);
            Kit.Toggle(box, "Content/ToggleGroup/JemsToggle", false, group);
            Kit.Toggle(box, "Content/ToggleGroup/GiftToggle", false, group);

            var coins = Kit.At(box, "Content/CoinsPanel");
            foreach (var (gems, amount) in new[] { (10, "1,000"), (100, "12,000"), (500, "70,000"), (2000, "300,000") })
            {
                var pack = Kit.At(coins, "Pack" + gems + "/Background");
                Kit.Text(pack, "RewardedAmount/Text", amount);
                Kit.Button(pack, "PurchaseBtn/CoinPurchaseButton", gems.ToString());
                Kit.Image(Kit.Hidden(Kit.At(pack, "PurchaseBtn/CoinPurchaseButton/DisableImage")), "disabled");
            }

            var jems = Kit.Hidden(Kit.At(box, "Content/JemsPanel"));
            foreach (var (gems, price) in new[] { (100, "$0.99"), (500, "$3.99"), (1000, "$6.99") })
            {
                var pack = Kit.At(jems, "Pack" + gems + "/Background");
                Kit.Text(pack, "RewardedAmount/Text", gems.ToString());
                var buy = Kit.Button(pack, "PurchaseBtn/GemPurchaseButton", price).gameObject.AddComponent<IAPButton>();
                buy.productId = "com.parchis2D." + gems + "gems";
                buy.onPurchaseComplete.AddPersistentListener(iap, "Fulfill");
                buy.onPurchaseFailed.AddPersistentListener(iap, "FulfillmentFail");
            }

            var gifts = Kit.At(Kit.Hidden(Kit.At(box, "Content/GiftsPanel")), "GiftsPanelScroller/Viewport/Contents");
            foreach (var (type, cost) in GiftPrices)
            {
                var item = Kit.At(gifts, type.ToString());
                var gift = item.AddComponent<Gift>();
                gift.giftType = type;
                gift.giftCost = cost;
                Kit.Image(item, "gift_" + type.ToString().ToLower());
                Kit.Text(Kit.Hidden(Kit.At(item, "GiftCounter")), "Text", "0");
                var buy = Kit.Button(item, "BuyGiftButton").gameObject;
                Kit.Text(buy, "CostLabel", cost.ToString());
                Kit.Text(Kit.Hidden(Kit.At(buy, "UseLabel")), "USE");
                Kit.Image(Kit.At(buy, "Icon"), "coin");
                Kit.Image(Kit.Hidden(Kit.At(buy, "DisableImage")), "disabled");
            }
        }

        /// <summary>The looping music that SoundHandler plays and pauses, in both scenes.</summary>
        static void Music(GameObject music, string clip)
        {
            var source = music.AddComponent<AudioSource>();
            source.clip = Kit.Clip(clip, 90);
            source.loop = true;
            music.AddComponent<SoundHandler>();
        }

        /// <summary>The yes/no/ok box both scenes' scripts fill in.</summary>
        static void MessageBox(GameObject messageBox)
        {
            Kit.Text(messageBox, "Box/MessageText", "");
            Kit.Button(messageBox, "Box/YesButton", "Yes");
            Kit.Button(messageBox, "Box/NoButton", "No");
            Kit.Button(messageBox, "Box/OkButton", "Ok");
        }
    }
}
