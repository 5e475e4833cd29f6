/*
 * Runs the shared shop panel and the yes/no message box. HUD labels, shop tabs, buy buttons and
 * message box buttons all route through here. A purchase or gift request first stores what is
 * pending (the gift, the gem and coin amounts, and Globals.confirmationType), then opens the
 * message box. The Yes handler reads confirmationType to choose the action. Buying edits
 * Globals.profileDetails and Globals.giftDetails in memory, writes them through DatabaseManager,
 * calls the submit methods, then refreshes the shop so button states match the new balances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CommonUI_Handler : MonoBehaviour
{
    #region Serialize Fields
    /// <summary>
    /// Assigned in the inspector; every child lookup below is a fixed path under one of these two
    /// objects.
    /// </summary>
    [SerializeField] GameObject shopPanel, messageBoxPanel;
    #endregion

    #region Private Variables
    /// <summary>
    /// Filled in Start; ResetGiftPanelInShop returns early while it is still null.
    /// </summary>
    List<Gift> giftsInGiftShopPanel;
    List<Toggle> shopToggles;

    Transform shopCoinsPanel, shopJemsPanel, shopGiftsPanel;

    GameUI_Handler gameUI_HandlerRef;
    GameHandler gameHandlerRef;
    DatabaseManager databaseManagerRef;
    ProfilePlayer profilePlayerRef;
    InGameGifts inGameGiftsRef;

    /// <summary>
    /// Gift chosen by the last OnBuyGiftButtonClicked; the Yes handler reads it later for BUY_GIFT
    /// and SEND_GIFT.
    /// </summary>
    Gift giftToSendOrAdd;

    /// <summary>
    /// Pending coin-offer amounts, set when the offer is clicked and applied only when Yes is
    /// pressed.
    /// </summary>
    int jemAmount, coinsAmount;
    #endregion

    #region Public Varibles
    /// <summary>
    /// Recipient handed to GameHandler when a SEND_GIFT confirmation is accepted, so it must be set
    /// before Yes is pressed.
    /// </summary>
    [HideInInspector] public Globals.ChipColorType playerToSendGift;
    #endregion

    /// <summary>
    /// References are found by type in Awake, so they exist before any Start or click handler runs;
    /// each type must be present in the scene.
    /// </summary>
    void Awake()
    {
        gameHandlerRef = FindObjectOfType<GameHandler>();
        gameUI_HandlerRef = FindObjectOfType<GameUI_Handler>();
        databaseManagerRef = FindObjectOfType<DatabaseManager>();
        profilePlayerRef = FindObjectOfType<ProfilePlayer>();
        inGameGiftsRef = FindObjectOfType<InGameGifts>();
    }

    /// <summary>
    /// The paths must match the shop prefab hierarchy, because Transform.Find returns null for a
    /// missing path.
    /// </summary>
    void Start()
    {
        shopCoinsPanel = shopPanel.transform.Find("BoxParent/Box/Content/CoinsPanel");
        shopJemsPanel = shopPanel.transform.Find("BoxParent/Box/Content/JemsPanel");
        shopGiftsPanel = shopPanel.transform.Find("BoxParent/Box/Content/GiftsPanel");
        // GetComponentsInChildren without arguments skips inactive objects, so a gift that is
        // inactive at Start never gets a refreshed state.
        giftsInGiftShopPanel = shopPanel.transform.Find("BoxParent/Box/Content/GiftsPanel/GiftsPanelScroller/Viewport/Contents").GetComponentsInChildren<Gift>().ToList();
        shopToggles = shopPanel.transform.Find("BoxParent/Box/Content/ToggleGroup").GetComponentsInChildren<Toggle>().ToList();
    }

    #region Button Clicks Event Functions
    /// <summary>
    /// Setting BUY_GIFT here makes the gift tab open in buy-only mode; the shop always opens on the
    /// coins tab.
    /// </summary>
    public void OnShopButtonClicked()
    {
        Globals.confirmationType = Globals.YesNo_MessageBox_Confirmation.BUY_GIFT;
        OnShopPanelTogglesClicked("CoinsToggle");
    }

    public void OnShopPanelTogglesClicked(string selectedToggleName)
    {
        // Selecting the tab already on screen does nothing. activeInHierarchy is false while the
        // whole shop is closed, so a closed shop still falls through and reopens.
        if (selectedToggleName.Equals("CoinsToggle") && shopCoinsPanel.gameObject.activeInHierarchy) return;
        if (selectedToggleName.Equals("JemsToggle") && shopJemsPanel.gameObject.activeInHierarchy) return;
        if (selectedToggleName.Equals("GiftToggle") && shopGiftsPanel.gameObject.activeInHierarchy) return;

        shopCoinsPanel.gameObject.SetActive(false);
        shopJemsPanel.gameObject.SetActive(false);
        shopGiftsPanel.gameObject.SetActive(false);

        Text shopTittle = shopPanel.transform.Find("BoxParent/Box/StoreTitle").GetComponent<Text>();

        // Exactly one toggle stays on; an unknown name turns every toggle off and shows no content
        // panel.
        foreach (Toggle _toggle in shopToggles)
            _toggle.isOn = _toggle.name.Equals(selectedToggleName);

        if (selectedToggleName.Equals("CoinsToggle"))
        {
            shopTittle.text = "COINS STORE";

            ResetCoinsPanelInShop();

            shopCoinsPanel.gameObject.SetActive(true);
        }
        else if (selectedToggleName.Equals("JemsToggle"))
        {
            shopTittle.text = "JEMS STORE";

            shopJemsPanel.gameObject.SetActive(true);
        }
        else if (selectedToggleName.Equals("GiftToggle"))
        {
            shopTittle.text = "GIFT STORE";

            ResetGiftPanelInShop();

            shopGiftsPanel.gameObject.SetActive(true);
        }

        if (!shopPanel.activeInHierarchy) shopPanel.SetActive(true);
    }

    /// <summary>
    /// Any other label leaves the tab unchanged and just opens the shop.
    /// </summary>
    public void OnHUDLablesClicked(string labelName)
    {
        if (labelName.Equals("CoinsLabel"))
            OnShopPanelTogglesClicked("CoinsToggle");
        else if (labelName.Equals("GemsLabel"))
            OnShopPanelTogglesClicked("JemsToggle");

        shopPanel.SetActive(true);
    }
    #endregion

    #region Shop Panel Functions
    // Reset Gift Panel Before Showing
    public void ResetGiftPanelInShop()
    {
        // BUY_GIFT maps to ONLY_BUYING and SEND_GIFT maps to BOTH_SENDING_AND_BUYING. Any other
        // type stays DEFAULT, which this method treats like buying because only BOTH is checked.
        Globals.GiftShopMode mode = Globals.GiftShopMode.DEFAULT;

        if (Globals.confirmationType.Equals(Globals.YesNo_MessageBox_Confirmation.BUY_GIFT)) mode = Globals.GiftShopMode.ONLY_BUYING;
        else if (Globals.confirmationType.Equals(Globals.YesNo_MessageBox_Confirmation.SEND_GIFT)) mode = Globals.GiftShopMode.BOTH_SENDING_AND_BUYING;

        Text _costLabel;
        Button _buyGiftButton = null;
        int _buyingCost, _giftCounter;

        if (giftsInGiftShopPanel == null) return;

        foreach (Gift _gift in giftsInGiftShopPanel)
        {
            _buyGiftButton = _gift.transform.Find("BuyGiftButton").GetComponent<Button>();

            _costLabel = _buyGiftButton.transform.Find("CostLabel").GetComponent<Text>();

            // The price is read back from the label text, so the label must hold plain digits.
            _buyingCost = int.Parse(_costLabel.text);
            // Gift records are matched by the enum name as a string; a gift with no matching
            // record makes Find return null.
            _giftCounter = Globals.giftDetails.Find(x => x.GiftName.Equals(_gift.giftType.ToString())).GiftCounter;

            // Strict comparison: with cost 500 and coins 300 the overlay shows and the button is
            // locked; with cost 300 and coins 300 it stays usable.
            _buyGiftButton.transform.Find("DisableImage").gameObject.SetActive(((_buyingCost > Globals.profileDetails.Coins) ? true : false));
            _buyGiftButton.interactable = ((_buyingCost > Globals.profileDetails.Coins) ? false : true);

            if (_giftCounter > 0)
            {
                _gift.transform.Find("GiftCounter").gameObject.SetActive(true);
                _gift.transform.Find("GiftCounter/Text").GetComponent<Text>().text = _giftCounter.ToString();

                // When sending, an owned gift is used rather than bought, so the button shows
                // "use" and is unlocked whatever the coin balance.
                if (mode == Globals.GiftShopMode.BOTH_SENDING_AND_BUYING)
                {
                    _buyGiftButton.transform.Find("UseLabel").gameObject.SetActive(true);
                    _buyGiftButton.transform.Find("CostLabel").gameObject.SetActive(false);
                    _buyGiftButton.transform.Find("Icon").gameObject.SetActive(false);
                    _buyGiftButton.transform.Find("DisableImage").gameObject.SetActive(false);
                    _buyGiftButton.interactable = true;
                }
                else
                {
                    // In buy mode the owned count is shown, but the button keeps the price and the
                    // affordability state set above.
                    _buyGiftButton.transform.Find("UseLabel").gameObject.SetActive(false);
                    _buyGiftButton.transform.Find("CostLabel").gameObject.SetActive(true);
                    _buyGiftButton.transform.Find("Icon").gameObject.SetActive(true);
                }
            }
            else
            {
                _gift.transform.Find("GiftCounter").gameObject.SetActive(false);
                _buyGiftButton.transform.Find("UseLabel").gameObject.SetActive(false);
                _buyGiftButton.transform.Find("CostLabel").gameObject.SetActive(true);
                _buyGiftButton.transform.Find("Icon").gameObject.SetActive(true);
            }
        }
    }

    public void OnJemPurchaseButtonClicked(string cost, string jemsGet)
    {
        Debug.Log(jemsGet + " for => " + cost);
    }

    // Show Confirm Message Box for Buy Gift
    public void OnBuyGiftButtonClicked(Gift giftObject)
    {
        // The gift is stored for every confirmation type, but a prompt appears only for SEND_GIFT
        // or BUY_GIFT; underscores in the enum name become spaces for display.
        giftToSendOrAdd = giftObject;

        if (Globals.confirmationType == Globals.YesNo_MessageBox_Confirmation.SEND_GIFT)
            ShowMessageBox("are you sure, you want to send \"" + giftObject.giftType.ToString().Replace('_', ' ') + "\" as a gift ?", true, "Ok");
        else if (Globals.confirmationType == Globals.YesNo_MessageBox_Confirmation.BUY_GIFT)
            ShowMessageBox("are you sure, you want to buy \"" + giftObject.giftType.ToString().Replace('_', ' ') + "\" as a gift ?", true, "Ok");
    }

    public void OnMessageBoxYesButtonClicked()
    {
        // The box is hidden first, then the pending confirmationType picks the action.
        messageBoxPanel.SetActive(false);

        if (Globals.confirmationType.Equals(Globals.YesNo_MessageBox_Confirmation.ALREADY_LOGGED_IN) ||
            Globals.confirmationType.Equals(Globals.YesNo_MessageBox_Confirmation.LOGOUT))
        {
            // An already-logged-in prompt and a logout prompt both lead to the same logout
            // request.
            FindObjectOfType<LogoutPlayer>().SubmitLogoutREQ();
        }
        else if (Globals.confirmationType == Globals.YesNo_MessageBox_Confirmation.BUY_GIFT)
        {
            Debug.Log(" ... Buying and Adding");
            AddGift();
        }
        else if (Globals.confirmationType.Equals(Globals.YesNo_MessageBox_Confirmation.BUY_COINS))
            DeductGemsAndAddCoins_AfterCoinsPurchased();
        else if (Globals.confirmationType == Globals.YesNo_MessageBox_Confirmation.GO_TO_HOME)
            gameUI_HandlerRef.LoadLandingScene();
        else if (Globals.confirmationType == Globals.YesNo_MessageBox_Confirmation.SEND_GIFT)
        {
            Debug.Log("YES... Send gift to player....");

            // With no owned copies, the gift is bought and sent through GameHandler; otherwise an
            // owned copy is used. The shop closes in both cases.
            int _giftCounter = Globals.giftDetails.Find(x => x.GiftName.Equals(giftToSendOrAdd.giftType.ToString())).GiftCounter;

            if (_giftCounter == 0)//means buy and use
            {
                Debug.Log(" ..... Buy and use");
                gameHandlerRef.BuyGift(giftToSendOrAdd, playerToSendGift);
            }
            else//means direct Use
            {
                Debug.Log(" ..... Use");
                gameHandlerRef.UseGift(giftToSendOrAdd, playerToSendGift);
            }

            shopPanel.SetActive(false);
        }
    }

    // Show Confirm Message Box for Coins Purchase
    public void OnCoinPurchaseButtonClicked(string jemsDeduct, string coinsGet)
    {
        // Commas are stripped only from the coin amount, so "1,000" becomes 1000; the gem amount
        // must already be plain digits.
        jemAmount = int.Parse(jemsDeduct);
        coinsAmount = int.Parse(coinsGet.Replace(",", string.Empty));

        Globals.confirmationType = Globals.YesNo_MessageBox_Confirmation.BUY_COINS;

        ShowMessageBox("are you sure, you want to buy \"" + coinsGet + "\" coins for \"" + jemsDeduct + "\" jems ?", true, "Ok");
    }

    /// <summary>
    /// Declining only hides the box; the pending gift and amounts stay until the next request
    /// overwrites them.
    /// </summary>
    public void OnMessageBoxNoButtonClicked()
    {
        messageBoxPanel.SetActive(false);

        Debug.Log("No..... " + Globals.confirmationType);
    }

    public void OnOkButtonClicked(Transform buttonTransform)
    {
        // The choice rests on the button's displayed text. ShowMessageBox upper-cases the label,
        // so passing "Home" shows "HOME" and loads the landing scene.
        bool _isIt_Home = buttonTransform.Find("Text").GetComponent<Text>().text.Equals("HOME");

        if (_isIt_Home)
            gameUI_HandlerRef.LoadLandingScene();
        else
            messageBoxPanel.SetActive(false);
    }
    #endregion

    #region Private Functions
    private void ResetCoinsPanelInShop()
    {
        int _jemsToDeduct;
        Button _coinPurchaseButton;

        // Each child of the coins panel is one offer, and each must contain this button path.
        for (int i = 0; i < shopCoinsPanel.childCount; i++)
        {
            _coinPurchaseButton = shopCoinsPanel.GetChild(i).Find("Background/PurchaseBtn/CoinPurchaseButton").GetComponent<Button>();

            _jemsToDeduct = int.Parse(_coinPurchaseButton.transform.Find("Text").GetComponent<Text>().text);

            // With 50 gems and an offer costing 100, the button is locked and its overlay shown.
            _coinPurchaseButton.interactable = _jemsToDeduct > Globals.profileDetails.Gems ? false : true;
            _coinPurchaseButton.transform.Find("DisableImage").gameObject.SetActive(_jemsToDeduct > Globals.profileDetails.Gems ? true : false);
        }
    }

    // Show MessageBox
    private void ShowMessageBox(string messageString, bool isYesNo, string okButtonLabel = "Ok")
    {
        // Yes/No and Ok are mutually exclusive, so the box is either a confirmation or a notice.
        Transform _messageBoxPanel = messageBoxPanel.transform.Find("Box");

        _messageBoxPanel.Find("YesButton").gameObject.SetActive(isYesNo);
        _messageBoxPanel.Find("NoButton").gameObject.SetActive(isYesNo);
        _messageBoxPanel.Find("OkButton").gameObject.SetActive(!isYesNo);

        _messageBoxPanel.Find("OkButton").Find("Text").GetComponent<Text>().text = okButtonLabel.ToUpper();
        _messageBoxPanel.Find("MessageText").GetComponent<Text>().text = messageString.ToUpper();

        messageBoxPanel.SetActive(true);
    }

    // After confirmation from player buy and call function to add
    private void AddGift()
    {
        // Uses the cost and type of the gift stored when the buy button was clicked.
        DeductCoinsForBuyingAndAddingGift(giftToSendOrAdd.giftCost, giftToSendOrAdd.giftType);
    }

    // Update player profile and Update gift 'GiftCounter' in DB
    private void DeductCoinsForBuyingAndAddingGift(int giftCost, GiftHandler.Gifts giftToAdd)
    {
        // No balance check happens here; ResetGiftPanelInShop has already locked the buy button
        // when the cost exceeds the coins.
        Globals.profileDetails.Coins -= giftCost;
        databaseManagerRef.UpdateTable<PlayerProfile>(Globals.profileDetails);
        SavePlayerProfileAndSetHUD();

        // The record in Globals.giftDetails is changed in place, so the in-memory list and the
        // saved row stay the same.
        GiftDetails _giftDetails = Globals.giftDetails.Find(x => x.GiftName.Equals(giftToAdd.ToString()));
        _giftDetails.GiftCounter += 1;
        databaseManagerRef.UpdateTable<GiftDetails>(_giftDetails);

        inGameGiftsRef.SubmitInGameGift(giftToAdd);

        // Redraws the gift list so the new count and the lower coin balance show at once.
        ResetGiftPanelInShop();
    }

    private void SavePlayerProfileAndSetHUD()
    {
        profilePlayerRef.SubmitPlayerProfile();  //When Buying And Adding a gift 
    }

    // Update Profile in DB with deducted gems and added coins and submit it
    private void DeductGemsAndAddCoins_AfterCoinsPurchased()
    {
        // With 120 gems, 500 coins and a 100-gem offer worth 1000 coins, the result is 20 gems and
        // 1500 coins.
        Globals.profileDetails.Gems -= jemAmount;
        Globals.profileDetails.Coins += coinsAmount;

        databaseManagerRef.UpdateTable<PlayerProfile>(Globals.profileDetails);
        profilePlayerRef.SubmitPlayerProfile();
        // Re-evaluates every offer against the reduced gem balance.
        ResetCoinsPanelInShop();
    }
    #endregion

}
