// The scene's UI: PanelManager with a screen per PanelID, the nav bar, the counters and switches,
// the popups, the store buttons, the fader and the banner placeholder. See Scene.cs.
using DWTD4;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PopupIDs = PopupWindowContainer.PopupIDs;

public static partial class Scene
{
    /// <summary>
    /// Builds the whole UI tree under one full-screen root and fills PanelManager's panel table,
    /// one slot per PanelID, as each screen is made; of the screens made through Panel, only
    /// MainMenu is passed true, and every other one is passed false.
    /// </summary>
    static void BuildUi()
    {
        GameObject ui = Ui("UI", null, 0, 0, 1080, 1920);
        PanelManager manager = ui.AddComponent<PanelManager>();
        AudioUITrigger uiAudio = ui.AddComponent<AudioUITrigger>();
        // The table is indexed by casting a PanelID to int, so any PanelID used below must be
        // under 12 or its assignment throws IndexOutOfRangeException; the twelve assignments below
        // use twelve different IDs.
        var panels = new MonoBehaviour[12];
        // The array is handed over before it is filled; arrays are references, so the manager sees
        // each slot as it is set below.
        manager.panels = panels;
        Transform t = ui.transform;

        // Popups is built first and is the one builder given the manager, because BuildPopups
        // stores the popup container on it as popupController.
        panels[(int)PanelID.Popups] = BuildPopups(t, manager);
        panels[(int)PanelID.HUD] = BuildHud(t);

        GameObject menu = Panel("MainMenu", t, true);
        PNL_MainMenu mainMenu = menu.AddComponent<PNL_MainMenu>();
        panels[(int)PanelID.MainMenu] = mainMenu;
        // Tap to play turns on the nav bar and the coin and star counters, then swaps the main
        // menu for sketchbook selection; uiAudio.UI_TapToPlay and mainMenu.BtnTapToPlay go to the
        // same Btn call.
        Btn("BtnTapToPlay", menu.transform, uiAudio.UI_TapToPlay, mainMenu.BtnTapToPlay, () =>
        {
            Panels.EnableScreen(PanelID.Nav);
            Panels.EnableScreen(PanelID.Currency);
            Panels.SwitchToScreen(PanelID.MainMenu, PanelID.SketchbookSelect);
        });

        panels[(int)PanelID.Settings] = BuildSettings(t);
        panels[(int)PanelID.LevelSelect] = BuildLevelSelect(t);
        panels[(int)PanelID.PencilSelect] = BuildPencilSelect(t);
        panels[(int)PanelID.EOR] = BuildEor(t);
        panels[(int)PanelID.SketchbookSelect] = BuildSketchbookSelect(t);
        panels[(int)PanelID.Nav] = BuildNav(t);

        GameObject currencyGo = Panel("Currency", t, false);
        PNL_Currency currency = currencyGo.AddComponent<PNL_Currency>();
        panels[(int)PanelID.Currency] = currency;
        currency.coinIcon = Img("CoinIcon", currencyGo.transform).transform;
        // Counter returns the new field component, so its data field is set in the same statement:
        // here the coin total.
        Counter<IntField>("Coins", currencyGo.transform).type = IntField.DataField.TotalCoins;
        currency.starDisplay = Ui("Stars", currencyGo.transform);
        // The star total text is a child of starDisplay, so hiding that object also hides the
        // count.
        Counter<TextFieldNoLoc>("StarsText", currency.starDisplay.transform).type = TextField.DataField.TotalStars;
        currency.flyoutContainer = Ui("Flyouts", currencyGo.transform).transform;

        GameObject storeGo = Panel("Store", t, false);
        // The Store has no PNL_ component of its own: its table entry is the NavMenuPanel that Nav
        // returns, with the same six flags as LevelSelect except that the first two are off.
        panels[(int)PanelID.Store] = Nav(storeGo, false, false, false, true, false, true);
        GameObject noAds = Ui("NoAds", storeGo.transform);
        // The switch gets the no-ads buy button as its only object and an empty second set, so its
        // other state shows nothing in the button's place.
        Switch(noAds, EnableSwitch.DataField.NoAdsButton, new[] { StoreButton("BtnBuyNoAds", noAds.transform, Store.NoAdsCode).gameObject }, new GameObject[0]);
        string[] coinPacks = { Store.SmallCoinPackCode, Store.MediumCoinPackCode, Store.LargeCoinPackCode, Store.HugeCoinPackCode, Store.MassiveCoinPackCode, Store.MegaCoinPackCode };
        int[] coinQuantities = { 500, 1200, 2500, 6500, 14000, 30000 };
        // Packs and quantities are paired by index, with coinPacks setting the count: i = 0 gives
        // BtnBuyCoinPack1 with SmallCoinPackCode and 500, i = 5 gives BtnBuyCoinPack6 with
        // MegaCoinPackCode and 30000; a quantities array shorter than coinPacks would throw.
        for (int i = 0; i < coinPacks.Length; i++)
            StoreButton("BtnBuyCoinPack" + (i + 1), storeGo.transform, coinPacks[i], coinQuantities[i]);
        Btn("BtnFreeCoins", storeGo.transform, () => Popups.PopupOrQueue(PopupIDs.FreeCoins));

        panels[(int)PanelID.Jackpot] = BuildJackpot(t);

        // The fader spans the same 1080 by 1920 area as every panel, and its CanvasGroup is added
        // first so it is already on the object when Fader is added.
        GameObject fader = Ui("Fader", t, 0, 0, 1080, 1920);
        fader.AddComponent<CanvasGroup>();
        fader.AddComponent<Fader>();
        // The banner placeholder is 1080 wide and 160 tall and is placed 900 below the root's
        // origin, unlike the full-screen panels at 0, 0.
        Ui("BannerPlaceholder", t, 0, -900, 1080, 160).AddComponent<BannerPlaceholder>();
    }

    /// <summary>
    /// Every screen shares the root's full 1080 by 1920 rect; an inactive screen goes through Off,
    /// and Off's result is what the caller gets back.
    /// </summary>
    static GameObject Panel(string name, Transform parent, bool active)
    {
        GameObject panel = Ui(name, parent, 0, 0, 1080, 1920);
        return active ? panel : Off(panel);
    }

    static PNL_Popups BuildPopups(Transform parent, PanelManager manager)
    {
        GameObject go = Panel("Popups", parent, false);
        PNL_Popups popups = go.AddComponent<PNL_Popups>();
        popups.rateMe = go.AddComponent<RateMe>();
        // The ad-unavailable overlay is a sibling of the windows container rather than one of its
        // windows, and it starts off.
        GameObject overlay = Off(Ui("AdUnavailable", go.transform));
        Loc("AdUnavailableText", overlay.transform, LocIDs.AdUnavailable);
        // OK hides the overlay and then, only if Popups is not active and enabled, turns the whole
        // Popups screen off too; with Popups still active, the screen stays up.
        Btn("BtnAdUnavailableOk", overlay.transform, () =>
        {
            overlay.SetActive(false);
            if (!Popups.isActiveAndEnabled)
                Panels.DisableScreen(PanelID.Popups);
        });
        popups.adUnavailableOverlay = overlay;

        // The windows, one a PopupIDs, under the container, which is active while one shows.
        GameObject windows = Off(Ui("Windows", go.transform));
        // The container and the panel point at each other, and the manager reaches popups through
        // the container; all three links are made before any window exists.
        PopupWindowContainer container = windows.AddComponent<PopupWindowContainer>();
        container.popupPanel = popups;
        manager.popupController = container;
        // Makes one window under the container, inactive, with a localised title label named after
        // the window only when a title is given: FppPopup, CoinBoostPopup and FreeCoinsPopup pass
        // LocIDs.None and get no title.
        GameObject Window(string name, LocIDs title)
        {
            GameObject window = Off(Ui(name, windows.transform));
            if (title != LocIDs.None)
                Loc(name + "Title", window.transform, title);
            return window;
        }

        // Besides quitting or cancelling, the quit window has four feedback buttons, and each one
        // calls its own PNL_Popups handler.
        GameObject quit = Window("QuitPopup", LocIDs.Popup_Quit);
        Btn("BtnQuit", quit.transform, popups.BtnQuit);
        Btn("BtnQuitCancel", quit.transform, container.PopupCancelled);
        Btn("BtnFeedbackTooEasy", quit.transform, popups.BtnFeedbackTooEasy);
        Btn("BtnFeedbackTooHard", quit.transform, popups.BtnFeedbackTooHard);
        Btn("BtnFeedbackTooManyAds", quit.transform, popups.BtnFeedbackTooManyAds);
        Btn("BtnFeedbackNotEnoughVariety", quit.transform, popups.BtnFeedbackNotEnoughVariety);

        GameObject fpp = Window("FppPopup", LocIDs.None);
        // Buying the starter pack also confirms the popup through the handler passed after the
        // quantity 0; the timer shows the same FppTimer as the nav bar's Fpp button.
        StoreButton("BtnBuyFpp", fpp.transform, Store.FppStarterPackCode, 0, container.PopupConfirmed);
        Counter<TimeField>("FppPopupTimer", fpp.transform).type = TimeField.DataField.FppTimer;
        Btn("BtnFppClose", fpp.transform, container.PopupCancelled);

        GameObject noCoins = Window("NoCoinsPopup", LocIDs.NoCoinsEarned);
        Loc("NoCoinsText", noCoins.transform, LocIDs.MustEarnCoins);
        // This window has only one button, and it confirms.
        Btn("BtnNoCoinsOk", noCoins.transform, container.PopupConfirmed);

        GameObject hintStore = Window("HintStorePopup", LocIDs.UseHint);
        Counter<IntField>("HintStoreHints", hintStore.transform).type = IntField.DataField.HintsAvailable;
        // Each hint pack button passes its quantity, 3, 10 or 15; the unlimited pack passes none,
        // as NoAds does.
        StoreButton("BtnBuyHints3", hintStore.transform, Store.SmallHintPackCode, 3);
        StoreButton("BtnBuyHints10", hintStore.transform, Store.MediumHintPackCode, 10);
        StoreButton("BtnBuyHints15", hintStore.transform, Store.LargeHintPackCode, 15);
        StoreButton("BtnBuyUnlimitedHints", hintStore.transform, Store.InfiniteHintpackCode);
        Btn("BtnHintStoreClose", hintStore.transform, container.PopupCancelled);

        GameObject freeHints = Window("FreeHintsPopup", LocIDs.HintPrompt);
        // Watching the ad both asks for free hints and confirms the popup; coin boost below
        // follows the same pattern, while free coins only calls its own handler.
        Btn("BtnWatchFreeHints", freeHints.transform, popups.GetFreeHints, container.PopupConfirmed);
        Btn("BtnFreeHintsClose", freeHints.transform, container.PopupCancelled);

        GameObject coinBoost = Window("CoinBoostPopup", LocIDs.None);
        Btn("BtnWatchCoinBoost", coinBoost.transform, popups.BtnCoinBoostAd, container.PopupConfirmed);
        Btn("BtnCoinBoostClose", coinBoost.transform, container.PopupCancelled);

        GameObject freeCoins = Window("FreeCoinsPopup", LocIDs.None);
        // The amount's line of the table has no LocIDs; the inspector names it by number.
        popups.coinQtyLabel = Loc("FreeCoinsAmount", freeCoins.transform, LocIDs.None);
        popups.coinQtyLabel.csvLine.index = 166;
        Btn("BtnWatchFreeCoins", freeCoins.transform, popups.BtnFreeCoins);
        Btn("BtnFreeCoinsClose", freeCoins.transform, container.PopupCancelled);

        // Seven windows are listed; MessagePopup is left out and is reached only through
        // container.messagePopup below.
        container.popupWindows = new[] { quit, fpp, noCoins, hintStore, freeHints, coinBoost, freeCoins };

        // The message popup (purchase results, rate me): first button confirms, the other cancels.
        GameObject message = Off(Ui("MessagePopup", windows.transform));
        // Title and text are both built with LocIDs.None, so they carry no fixed line of their
        // own.
        PopupMessageBase messagePopup = message.AddComponent<PopupMessageBase>();
        messagePopup.titleText = Loc("MessageTitle", message.transform, LocIDs.None);
        messagePopup.descriptionText = Loc("MessageText", message.transform, LocIDs.None);
        messagePopup.buttonTexts = new[]
        {
            ButtonLabel(Btn("BtnMessageConfirm", message.transform, container.PopupConfirmed)),
            ButtonLabel(Btn("BtnMessageCancel", message.transform, container.PopupCancelled)),
        };
        container.messagePopup = messagePopup;
        return popups;
    }

    /// <summary>
    /// Puts the label and its Text on the button's own object rather than on a child, and returns
    /// the label for the message popup's buttonTexts.
    /// </summary>
    static UILocLabelText ButtonLabel(Button button)
    {
        UILocLabelText label = button.gameObject.AddComponent<UILocLabelText>();
        label.textLabel = button.gameObject.AddComponent<Text>();
        return label;
    }

    static PNL_HUD BuildHud(Transform parent)
    {
        GameObject go = Panel("HUD", parent, false);
        Transform t = go.transform;
        PNL_HUD hud = go.AddComponent<PNL_HUD>();
        // The returned NavMenuPanel is not stored: the HUD's table entry is PNL_HUD itself, unlike
        // the Store's.
        Nav(go, false, false, false, false, false, false); // no nav buttons while playing
        hud.countdownText = Txt("CountdownText", t);
        hud.levelText = Loc("LevelText", t, LocIDs.Level);
        // The lead slider sits 800 above the origin and is 600 by 40; the star markers are its 40
        // by 40 children at its origin, so their positions are relative to the slider.
        GameObject lead = Ui("LeadSlider", t, 0, 800, 600, 40);
        hud.leadSlider = lead.AddComponent<Slider>();
        hud.leadSliderRt = (RectTransform)lead.transform;
        GameObject marker2 = Ui("StarMarker2", lead.transform, 0, 0, 40, 40);
        hud.starMarkerAnim2 = Anim(marker2, "On", "On", "Off");
        hud.starMarkerRt2 = (RectTransform)marker2.transform;
        GameObject marker3 = Ui("StarMarker3", lead.transform, 0, 0, 40, 40);
        hud.starMarkerAnim3 = Anim(marker3, "On", "On", "Off");
        hud.starMarkerRt3 = (RectTransform)marker3.transform;
        // The press lambdas read hud.drawingBtnAnim and hud.erasingBtnAnim at click time, so
        // assigning those fields on the following lines is in time; draw unlocks drawing with
        // BtnSetLocked(false).
        Button draw = Btn("BtnDraw", t, () => hud.BtnSetLocked(false), () => hud.drawingBtnAnim.Play("PressedState"));
        hud.drawingBtnAnim = Anim(draw.gameObject, "PressedState", "PressedState", "OnIdle");
        Button erase = Btn("BtnErase", t, hud.BtnSetErasing, () => hud.erasingBtnAnim.Play("PressedState"));
        hud.erasingBtnAnim = Anim(erase.gameObject, "OnIdle", "OnIdle", "PressedState");
        Button hint = Btn("BtnHint", t, hud.BtnHint);
        hud.hintButtonAnim = Anim(hint.gameObject, "OnIdle", "OnIdle", "Notification");
        // Counter's component is dropped for its object here, so the type is set by fetching the
        // IntField again; the object itself is needed for the switch below.
        GameObject hintsCount = Counter<IntField>("HintsCount", hint.transform).gameObject;
        hintsCount.GetComponent<IntField>().type = IntField.DataField.HintsAvailable;
        // The unlimited icon and the hint count are the switch's two alternatives; in every Switch
        // call here, the first array holds the objects named for the field's on meaning, as
        // SoundOff for MuteSoundButton shows.
        Switch(hint.gameObject, EnableSwitch.DataField.UnlimitedHints, new[] { Img("HintsUnlimited", hint.transform).gameObject }, new[] { hintsCount });
        Btn("BtnRestart", t, hud.Restart);
        Btn("BtnResetLevel", t, hud.ResetLevel);
        hud.eraserPulseScale = 0.2f;
        hud.eraserPulseSpeed = 6;
        hud.eraserSpeed = 2;
        return hud;
    }

    static PNL_Settings BuildSettings(Transform parent)
    {
        GameObject go = Panel("Settings", parent, false);
        Transform t = go.transform;
        PNL_Settings settings = go.AddComponent<PNL_Settings>();
        // An overlay: back closes it and gives the nav bar back to the screen below.
        NavMenuPanel nav = Nav(go, false, false, false, false, false, true);
        nav.overrideBackButton = true;
        nav.usePrevNavPanelOnBack = true;
        // This listener is the only thing in this method that turns the Settings screen off.
        nav.backButtonEvent.AddListener(() => Panels.DisableScreen(PanelID.Settings));
        Button sound = Btn("BtnSound", t, settings.BtnToggleSoundMute);
        Switch(sound.gameObject, EnableSwitch.DataField.MuteSoundButton, new[] { Img("SoundOff", sound.transform).gameObject }, new[] { Img("SoundOn", sound.transform).gameObject });
        Button music = Btn("BtnMusic", t, settings.BtnToggleMusicMute);
        Switch(music.gameObject, EnableSwitch.DataField.MuteMusicButton, new[] { Img("MusicOff", music.transform).gameObject }, new[] { Img("MusicOn", music.transform).gameObject });
        GameObject restore = Ui("Restore", t);
        Switch(restore, EnableSwitch.DataField.RestorePurchases, new[] { Btn("BtnRestorePurchases", restore.transform, settings.RestorePurchases).gameObject }, new GameObject[0]);
        // The close button calls PNL_Nav.Inst.BtnBack, the same method the nav bar's back button
        // calls, instead of disabling the screen itself.
        Btn("BtnSettingsClose", t, () => PNL_Nav.Inst.BtnBack());
        // The localisation check: alternates a table line and a pass-through text.
        TestLoc testLoc = Ui("LocTest", t).AddComponent<TestLoc>();
        // Both test labels take LocIDs.None, and TestStrings, wired to BtnTestLoc below, is the
        // only handler this method gives the test.
        testLoc.labelGetTest = Loc("LocTestGet", testLoc.transform, LocIDs.None);
        testLoc.labelGetLaterTest = Loc("LocTestGetLater", testLoc.transform, LocIDs.None);
        Btn("BtnTestLoc", testLoc.transform, testLoc.TestStrings);
        return settings;
    }

    static PNL_LevelSelect BuildLevelSelect(Transform parent)
    {
        GameObject go = Panel("LevelSelect", parent, false);
        Transform t = go.transform;
        PNL_LevelSelect levelSelect = go.AddComponent<PNL_LevelSelect>();
        Nav(go, true, true, false, true, false, true);
        levelSelect.levelButtonHolder = Ui("Levels", t).transform;
        levelSelect.leftButton = Btn("BtnPageDown", t, levelSelect.PageDown).gameObject;
        levelSelect.rightButton = Btn("BtnPageUp", t, levelSelect.PageUp).gameObject;
        levelSelect.totalStarsText = Txt("TotalStars", t);

        // The level button is a template built under prefabs, not under the panel, and its
        // UI_LevelButton is what levelSelect keeps.
        Button button = Btn("LevelButton", prefabs);
        UI_LevelButton level = button.gameObject.AddComponent<UI_LevelButton>();
        level.buttonText = Txt("Number", button.transform);
        level.screenshotImage = Img("Screenshot", button.transform);
        level.characterImage = Img("Character", button.transform);
        // The three star images are kept in order, Star1 to Star3.
        level.starFills = new[] { Img("Star1", button.transform).gameObject, Img("Star2", button.transform).gameObject, Img("Star3", button.transform).gameObject };
        // The nav bar stays (empty: the HUD's NavMenuPanel shows no buttons).
        button.onClick.AddListener(() => Panels.SwitchToScreen(PanelID.LevelSelect, PanelID.HUD));
        // UnityEvent listeners run in the order they are added, so the switch to the HUD happens
        // before BtnPlayLevel.
        button.onClick.AddListener(level.BtnPlayLevel);
        levelSelect.levelButtonPrefab = level;
        return levelSelect;
    }

    /// <summary>A horizontal ScrollRect snapping to its content's children.</summary>
    static ScrollSnap Carousel(string name, Transform parent, float cellWidth, out RectTransform content, out GridLayoutGroup grid)
    {
        // The carousel is 1080 by 900, and its content starts one cell wide; the grid lays out
        // cells cellWidth by 800 with 40 between them, so with cellWidth 600 a cell starts every
        // 640 units, and with 300 every 340.
        GameObject go = Ui(name, parent, 0, 0, 1080, 900);
        ScrollSnap snap = go.AddComponent<ScrollSnap>();
        snap.buttonScroll = go.AddComponent<ScrollRect>();
        // C# requires both out values to be set before return; callers pass their own fields as
        // the targets.
        content = (RectTransform)Ui("Content", go.transform, 0, 0, cellWidth, 900).transform;
        grid = content.gameObject.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(cellWidth, 800);
        grid.spacing = new Vector2(40, 0);
        snap.buttonHolder = content;
        // A snap takes 0.3 seconds and follows Curve(0, 1).
        snap.snapTime = 0.3f;
        snap.snapCurve = Curve(0, 1);
        return snap;
    }

    static PNL_SketchbookSelect BuildSketchbookSelect(Transform parent)
    {
        GameObject go = Panel("SketchbookSelect", parent, false);
        Transform t = go.transform;
        PNL_SketchbookSelect select = go.AddComponent<PNL_SketchbookSelect>();
        // Sketchbook selection and EOR turn the first five nav flags on and the sixth off, the
        // reverse of Settings.
        Nav(go, true, true, true, true, true, false);
        select.scroll = Carousel("Books", t, 600, out select.buttonHolder, out select.gridLayout);
        select.leftButton = Btn("BtnPrevBook", t, select.BtnPrev).gameObject;
        select.rightButton = Btn("BtnNextBook", t, select.BtnNext).gameObject;
        // The unlock-now store button starts off and is kept in unlockNowButton.
        select.unlockNowButton = Off(StoreButton("BtnUnlockNow", t, Store.SketchbookUnlockCode).gameObject);

        Button button = Btn("SketchbookButton", prefabs);
        ((RectTransform)button.transform).sizeDelta = new Vector2(600, 800);
        UI_SketchbookButton book = button.gameObject.AddComponent<UI_SketchbookButton>();
        book.anim = Anim(button.gameObject, null, "Locked", "Unlocked");
        // Unlock is an extra 1.2-second state added beside the ones Anim sets up.
        book.anim.AddState("Unlock", 1.2f);
        Transform scale = Ui("Scale", button.transform).transform;
        // Both fields name the one Scale object, so scaling either one scales every image and text
        // below it.
        book.scaleTransform = book.scalingTransform = scale;
        book.chapterImage = Img("Chapter", scale);
        book.bgImage = Img("Bg", scale);
        book.shadowImage = Img("Shadow", scale);
        book.frameImage = Img("Frame", scale);
        book.levelTexts = new[] { Txt("LevelRange", scale) };
        book.starsEarnedText = Txt("StarsEarned", scale);
        book.starsRequredText = Txt("StarsRequired", scale);
        // LockedState goes in the enable-when-locked list and UnlockedState in the disable one;
        // ComingSoon is a third state, built off.
        book.enableWhenLocked = new[] { Ui("LockedState", scale) };
        book.disableWhenLocked = new[] { Ui("UnlockedState", scale) };
        book.comingSoonState = Off(Ui("ComingSoon", scale));
        button.onClick.AddListener(book.BtnSelect);
        select.sketchbookButtonPrefab = book;
        return select;
    }

    static PNL_PencilSelect BuildPencilSelect(Transform parent)
    {
        GameObject go = Panel("PencilSelect", parent, false);
        Transform t = go.transform;
        PNL_PencilSelect select = go.AddComponent<PNL_PencilSelect>();
        Nav(go, false, true, false, true, false, true);
        // Pencil cells are 300 wide; the template below gets no size of its own, and copies placed
        // in the grid take its cell size.
        select.scroll = Carousel("Pencils", t, 300, out select.buttonHolder, out select.gridLayout);
        select.leftButton = Btn("BtnPrevPencil", t, select.BtnPrev).gameObject;
        select.rightButton = Btn("BtnNextPencil", t, select.BtnNext).gameObject;
        // PencilEquipped is a plain object, not a button, unlike the equip and buy controls next
        // to it.
        select.equippedButton = Ui("PencilEquipped", t);
        select.equipButton = Btn("BtnEquip", t, select.BtnEquip).gameObject;
        Button coins = Btn("BtnBuyPencilCoins", t, select.BtnBuyCoins);
        select.buyCoinsButton = coins.gameObject;
        // Each price text is a child of its buy button, so hiding a button also hides its price.
        select.textCoinPrice = Txt("CoinPrice", coins.transform);
        select.watchAdsButton = Btn("BtnWatchPencilAd", t, select.BtnWatchAd).gameObject;
        Button iap = Btn("BtnBuyPencilIap", t, select.BtnBuyIap);
        select.buyIapButton = iap.gameObject;
        select.textIapPrice = Txt("IapPrice", iap.transform);

        Button button = Btn("PencilButton", prefabs);
        UI_PencilButton pencil = button.gameObject.AddComponent<UI_PencilButton>();
        pencil.buttonImage = Img("Icon", button.transform);
        pencil.bgImage = Img("Bg", button.transform);
        pencil.equippedIcons = new[] { Ui("Equipped", button.transform) };
        // The three rarity backgrounds are kept in the order common, rare, epic.
        pencil.rarityBackgrounds = new[] { Ui("RarityCommon", button.transform), Ui("RarityRare", button.transform), Ui("RarityEpic", button.transform) };
        pencil.costObject = Ui("Cost", button.transform);
        pencil.costText = Txt("CostText", pencil.costObject.transform);
        pencil.adCostObject = Ui("AdCost", button.transform);
        pencil.adWatchRequirement = Txt("AdsWatched", pencil.adCostObject.transform);
        pencil.buttonText = Txt("Name", button.transform);
        // Here the whole button is the scaling transform, where the sketchbook template scales an
        // inner Scale child.
        pencil.scalingTransform = button.transform;
        button.onClick.AddListener(pencil.BtnSelectPencil);
        select.pencilButtonPrefab = pencil;
        return select;
    }

    static PNL_EOR BuildEor(Transform parent)
    {
        GameObject go = Panel("EOR", parent, false);
        Transform t = go.transform;
        // The screen's intro: the win animation, then the rating (the events call PNL_EOR).
        Animator anim = go.AddComponent<Animator>();
        // The 2-second On state fires SpawnWinAnim at 0.3 s and StartEor at 1.7 s, 0.3 s before it
        // ends; it is then made the default state.
        anim.AddState("On", 2f, Event(0.3f, "SpawnWinAnim"), Event(1.7f, "StartEor"));
        anim.DefaultState = "On";
        PNL_EOR eor = go.AddComponent<PNL_EOR>();
        Nav(go, true, true, true, true, true, false);
        eor.levelNumtext = Loc("LevelCompleteText", t, LocIDs.LevelComplete);
        eor.eorBgImages = new[] { Img("EorBg", t) };
        eor.eorTitleImage = Img("EorTitle", t);
        eor.characterImage = Img("EorCharacter", t);
        eor.animHolder = Ui("AnimHolder", t).transform;
        eor.animPlaceHolder = Off(Ui("AnimPlaceholder", t));
        eor.spineChars = new[] { eor.characterImage.gameObject };
        // Stars begin after 0.3 seconds and show 0.3 seconds apart.
        eor.starShowDelay = 0.3f;
        eor.starShowInterval = 0.3f;
        eor.starFillAnims = new Animator[3];
        eor.bonusStarButtons = new GameObject[3];
        // Builds three stars and three bonus star buttons, all off; i = 0 gives Star1 and
        // BtnBonusStar1, and every bonus button calls the same eor.Btn3Stars.
        for (int i = 0; i < 3; i++)
        {
            eor.starFillAnims[i] = Anim(Off(Ui("Star" + (i + 1), t)), "Fill", "Fill", "Idle");
            eor.bonusStarButtons[i] = Off(Btn("BtnBonusStar" + (i + 1), t, eor.Btn3Stars).gameObject);
        }
        eor.doubleCoinsButton = Off(Btn("BtnDoubleCoins", t, eor.BtnDoubleCoins).gameObject);
        GameObject coins = Ui("CoinsEarned", t);
        eor.coinsEarnedText = Txt("CoinsEarnedText", coins.transform);
        // Coin flyouts start from the CoinsEarned object's rect.
        eor.flyoutOrigin = (RectTransform)coins.transform;
        eor.coinBonusDisplay = Off(Ui("CoinBonus", t));
        // The flyout template lives under prefabs with an Image, and its PooledObject is the
        // prefab EOR keeps.
        GameObject flyout = Ui("CoinFlyout", prefabs);
        flyout.AddComponent<Image>();
        eor.flyoutPrefab = flyout.AddComponent<PooledObject>();
        GameObject meter = Ui("JackpotMeter", t);
        // The jackpot meter holds the slider, its background, the stars-added display and the
        // collected-stars text.
        eor.jackpotSliderAnim = Anim(meter, "Idle", "Idle", "Off");
        eor.jackpotSlider = meter.AddComponent<Slider>();
        eor.jackpotBg = Img("JackpotBg", meter.transform);
        eor.starDisplay = Ui("JackpotStarsAdded", meter.transform);
        eor.starDisplayText = Txt("JackpotStarsAddedText", eor.starDisplay.transform);
        eor.starsCollectedDisplayText = Txt("JackpotStars", meter.transform);
        Button jackpot = Btn("BtnJackpot", t, eor.BtnJackpot);
        eor.jackpotButtonAnim = Anim(Off(jackpot.gameObject), "On", "On");
        eor.jackpotFx = new[] { Off(Ui("JackpotFx", t)) };
        Btn("BtnNextLevel", t, eor.BtnNextLevel);
        Btn("BtnRetry", t, eor.BtnRetry);
        Btn("BtnEorBack", t, eor.BtnBack);
        // Btn gets no handler here; the share listener is added once ShareScreenButton exists, and
        // the screenshot text is a fixed string, not a LocIDs line.
        Button share = Btn("BtnShare", t);
        ShareScreenButton shareButton = share.gameObject.AddComponent<ShareScreenButton>();
        shareButton.screenshotText = "Can you finish this level?";
        share.onClick.AddListener(shareButton.ShareScreenshot);
        return eor;
    }

    static PNL_Jackpot BuildJackpot(Transform parent)
    {
        GameObject go = Panel("Jackpot", parent, false);
        Transform t = go.transform;
        PNL_Jackpot wheel = go.AddComponent<PNL_Jackpot>();
        // The spin ends on its "final pose" frame, whose event shows the result.
        wheel.anim = Anim(go, "Idle", "Idle");
        // The Spin state lasts 3 seconds, and its ShowSpin event fires at 3 s, its last moment.
        wheel.anim.AddState("Spin", 3f, Event(3f, "ShowSpin"));
        wheel.spinTransform = Ui("Wheel", t).transform;
        wheel.coinsCollectedText = Txt("CoinsCollected", t);
        wheel.coinsWonText = Txt("CoinsWon", t);
        wheel.characterAnim = Anim(Ui("JackpotCharacter", t), "Idle", "Idle", "Anticipation", "Excited");
        // There are four outcomes whose probabilities sum to 0.4 + 0.35 + 0.2 + 0.05 = 1.0; 1.5x,
        // 2x and 3x each have two wheel angles 180 degrees apart, while 5x has only 30.
        wheel.multipliers = new[]
        {
            new PNL_Jackpot.MultiplierSpec { multiplier = 1.5f, probability = 0.4f, wheelRotations = new[] { 0f, 180f } },
            new PNL_Jackpot.MultiplierSpec { multiplier = 2, probability = 0.35f, wheelRotations = new[] { 60f, 240f } },
            new PNL_Jackpot.MultiplierSpec { multiplier = 3, probability = 0.2f, wheelRotations = new[] { 120f, 300f } },
            new PNL_Jackpot.MultiplierSpec { multiplier = 5, probability = 0.05f, wheelRotations = new[] { 30f } },
        };
        Btn("BtnSpin", t, wheel.BtnSpin);
        // Respin calls the same BtnSpin, passed true.
        Btn("BtnRespin", t, () => wheel.BtnSpin(true));
        Btn("BtnJackpotClose", t, wheel.BtnClose);
        return wheel;
    }

    static PNL_Nav BuildNav(Transform parent)
    {
        GameObject go = Panel("Nav", parent, false);
        Transform t = go.transform;
        PNL_Nav nav = go.AddComponent<PNL_Nav>();
        Button pencils = Btn("BtnPencils", t, nav.BtnPencils);
        // The Anim result is not kept; the notification image below starts off.
        Anim(pencils.gameObject, "OnIdle", "OnIdle", "Notification");
        nav.pencilsButton = pencils.gameObject;
        nav.pencilsNotificationObjects = new[] { Off(Img("PencilsNotification", pencils.transform).gameObject) };
        nav.storeButton = Btn("BtnStore", t, nav.BtnStore).gameObject;
        nav.fppButton = Ui("Fpp", t);
        // The Fpp button and its timer sit inside the Fpp object that the FppButton switch
        // controls, with nothing in the switch's other set.
        Button fpp = Btn("BtnFpp", nav.fppButton.transform, () => Popups.PopupOrQueue(PopupIDs.Fpp));
        Counter<TimeField>("FppTimer", fpp.transform).type = TimeField.DataField.FppTimer;
        Switch(nav.fppButton, EnableSwitch.DataField.FppButton, new[] { fpp.gameObject }, new GameObject[0]);
        nav.settingsButton = Btn("BtnSettings", t, nav.BtnSettings).gameObject;
        nav.coinBoostButton = Ui("CoinBoost", t);
        Button boost = Btn("BtnCoinBoost", nav.coinBoostButton.transform, () => Popups.PopupOrQueue(PopupIDs.CoinBoost));
        TimeField boostTimer = Counter<TimeField>("CoinBoostTimer", nav.coinBoostButton.transform);
        boostTimer.type = TimeField.DataField.CoinBoostTimer;
        // While the coin boost is active, its timer shows; otherwise the boost button shows,
        // following the first-array-for-on pattern of the other switches.
        Switch(nav.coinBoostButton, EnableSwitch.DataField.CoinBoostActive, new[] { boostTimer.gameObject }, new[] { boost.gameObject });
        nav.backButton = Btn("BtnBack", t, nav.BtnBack).gameObject;
        return nav;
    }
}
