/*
 * Routes each button click or toggle change to a handler method chosen by the GameObject's name,
 * so one component serves every control in the scene. Awake looks up the four handler objects
 * once, and Start subscribes to the Toggle if there is one, otherwise to the Button. Renaming a
 * control in the scene changes which case runs, and an unmatched name only logs a message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// This script sits on UI buttons and toggles and routes their events to the handlers that update the UI
public class ButtonController : MonoBehaviour
{
    /// <summary>
    // We are going to use these scripts a lot so we get the component references
    /// </summary>
    UI_Handler uI_HanderRef;
    GameUI_Handler gameUI_HandlerRef;
    CommonUI_Handler commonUI_HandlerRef;
    SoundHandler soundHandlerRef;

    static Dictionary<string, int> gl;
    private void Awake()
    {
        // Each handler is looked up once in Awake, before any listener can fire, and
        // FindObjectOfType returns the first active instance or null.
        uI_HanderRef = FindObjectOfType<UI_Handler>();
        soundHandlerRef = FindObjectOfType<SoundHandler>();
        commonUI_HandlerRef = FindObjectOfType<CommonUI_Handler>();
        gameUI_HandlerRef = FindObjectOfType<GameUI_Handler>();
    }

    // If this object has a toggle we listen to its value changes, otherwise we listen to the button's clicks
    private void Start()
    {
        if (GetComponent<Toggle>() != null)
        {
            GetComponent<Toggle>().onValueChanged.AddListener(x => OnToggleValueChanged(x));
            // Returning here means an object with both a Toggle and a Button reports only its
            // toggle changes.
            return;
        }

        // Without a Toggle, the object must carry a Button, because the GetComponent result is
        // used directly.
        GetComponent<Button>().onClick.AddListener(() => OnButtonClicked());
    }

    // Listener for btns hit events
    public void OnButtonClicked()
    {
        // Names are matched exactly and case-sensitively, so scene objects must keep these
        // spellings as written, including DissconnectButton and WiningHomeButton.
        switch (this.name)
        {
            case "PlayAsGuestButton": uI_HanderRef.OnPlayAsGuestButtonClicked(); break;
            case "YesButton": commonUI_HandlerRef.OnMessageBoxYesButtonClicked(); break;
            case "NoButton": commonUI_HandlerRef.OnMessageBoxNoButtonClicked(); break;
            case "ProfileButton": uI_HanderRef.ShowPlayerProfilePanel(); break;
            case "LeaderboardButton": uI_HanderRef.ShowLeaderboardPanel(); break;
            case "PlayOnlineButton": uI_HanderRef.OnPlayOnlineButtonClicked(); break;
            // One handler serves both modes, and the flag is false for pass-and-play and true for
            // VsAI_Button.
            case "PassAndPlayButton": uI_HanderRef.OnPassAndPlayButtonAndAI_ButtonClicked(false); break;
            case "VsAI_Button": uI_HanderRef.OnPassAndPlayButtonAndAI_ButtonClicked(true); break;
            case "PrivateTableButton": uI_HanderRef.OnPrivateTableButtonClicked(); break;
            case "PauseButton": gameUI_HandlerRef.OnPauseButtonClicked(); break;
            case "ResumeButton": gameUI_HandlerRef.OnResumeButtonClicked(); break;
            case "StoreButton": commonUI_HandlerRef.OnShopButtonClicked(); break;
            case "HomeButton": gameUI_HandlerRef.OnHomeButtonClicked(); break;
            case "SettingsButton": uI_HanderRef.OnSettingsButtonClicked(); break;
            case "DissconnectButton": uI_HanderRef.OnDissconnectButtonClicked(); break;
            case "WiningHomeButton": gameUI_HandlerRef.LoadLandingScene(); break;
            case "OkButton": commonUI_HandlerRef.OnOkButtonClicked(transform); break;
            case "TeamUpButton": uI_HanderRef.OnTeamUpButtonClicked(); break;

            // Clicking the board or either background closes any open dice-number dialog boxes.
            case "Board":
            case "BG1":
            case "BG2":
                gameUI_HandlerRef.DisableDiceNumbersDialogBoxes();
                break;

            case "DoubleSixButton": gameUI_HandlerRef.OnDoubleSixButtonClicked(); break;
            case "ExtraChanceButton": gameUI_HandlerRef.OnExtraChanceButtonClicked(); break;
            case "PlusButton": uI_HanderRef.OnBettingAmountButtonsClicked(true); break;
            case "MinusButton": uI_HanderRef.OnBettingAmountButtonsClicked(false); break;
            case "JoinRoomButton": uI_HanderRef.OnJoinRoomButtonClicked(); break;
            case "CreateRoomButton": uI_HanderRef.OnCreateRoomButtonClicked(); break;
            case "PlayButton": uI_HanderRef.OnPlayButtonClicked(); break;

            // The button must be a direct child of the object that carries the Gift it buys.
            case "BuyGiftButton": commonUI_HandlerRef.OnBuyGiftButtonClicked(transform.parent.GetComponent<Gift>()); break;
            // RollDice is searched among the parent's children, so the gift box button and its
            // dice share a parent, and the dice's typeIs goes to the handler.
            case "GiftBoxButton": gameUI_HandlerRef.OnGiftBoxButtonClicked(transform.parent.GetComponentInChildren<RollDice>().typeIs); break;

            // Both strings are read from the UI: this button's Text child and the
            // RewardedAmount/Text label two levels up, so the shop item hierarchy must keep that
            // shape.
            case "CoinPurchaseButton":
                commonUI_HandlerRef.OnCoinPurchaseButtonClicked(transform.Find("Text").GetComponent<Text>().text,
                transform.parent.parent.Find("RewardedAmount/Text").GetComponent<Text>().text); break;

            case "GemPurchaseButton":
                commonUI_HandlerRef.OnJemPurchaseButtonClicked(transform.Find("Text").GetComponent<Text>().text,
                transform.parent.parent.Find("RewardedAmount/Text").GetComponent<Text>().text); break;

            case "TableCodeShareButton": uI_HanderRef.OnTableCodeShareButtonClicked(); break;
            case "JoinPrivateTableButton": uI_HanderRef.OnJoinPrivateTableButtonClicked(); break;
            case "StartPrivateTableButton": uI_HanderRef.OnStartPrivateTableButtonClicked(); break;
            case "PrivateModeCloseButton": uI_HanderRef.OnPrivateModeCloseButtonClicked(); break;

            // The two HUD labels share one handler, which gets the name to tell them apart.
            case "CoinsLabel":
            case "GemsLabel":
                commonUI_HandlerRef.OnHUDLablesClicked(name);
                break;

            case "ResetDatabaseButton": uI_HanderRef.OnResetDatabaseButtonClicked(); break;
            case "RewardedVideoAddButton": uI_HanderRef.OnRewardedVideoAdButtonClicked(); break;

            // Unknown names only log, so a renamed button fails quietly.
            default:
                Debug.Log("NO CASE FOUND! FOR " + name);
                break;
        }
    }

    // Listener for toggles change events
    void OnToggleValueChanged(bool value)
    {
        // These toggles have false value on on value change request
        if (!value && !this.name.Equals("MusicToggleButton") && !this.name.Equals("SoundToggleButton"))
            return;

        // After the guard, only the music and sound toggles arrive here with false, while the shop
        // toggles arrive only when turned on.
        switch (this.name)
        {
            // Music and sound settings follow the toggle state in both directions and are saved by
            // SoundHandler.
            case "MusicToggleButton": soundHandlerRef.SetMusic(value); break;
            case "SoundToggleButton": soundHandlerRef.SetSFX(value); break;

            case "CoinsToggle":
            case "JemsToggle":
            case "GiftToggle":
                commonUI_HandlerRef.OnShopPanelTogglesClicked(name);
                break;

            default:
                Debug.Log("NO CASE FOUND! FOR " + name);
                break;
        }
    }
}
