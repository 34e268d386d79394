// The scene's base: All first, the camera, the event system, the Canvas with the HUD, and the managers that every
// start needs. Later areas (one file each) add their objects and fill the fields that point at them.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scene
{
    public static All all;
    public static Camera mainCamera;
    public static TouchCamera touchCamera;
    public static Transform canvas;
    public static GameObject hudCanvas, messagesCanvas, intro, exitCanvas, rateUsCanvas, settingsCanvas, offerButton;
    public static SaveManager saveManager;
    public static LevelsManager levelsManager;
    public static RanksManager ranksManager;
    public static SoundsManager soundsManager;
    public static IntroManager introManager;
    public static TutorialManager tutorialManager;
    public static BuildingPlacement buildingPlacement;
    public static BuildingMenu buildingMenu;
    public static BuildingMovement buildingMovement;
    public static DragonsPlacement dragonsPlacement;
    public static AllDragons allDragons;
    public static DragopediaManager dragopediaManager;
    public static FloatingText floatingText;
    public static UpdatingManager updatingManager;

    /// <summary>
    /// Builds the shared base in order. All comes first, then the camera and the Canvas, then
    /// BuildHud, which must come before the save manager is wired because it sets exitCanvas,
    /// rateUsCanvas and offerButton. BuildTutorial must run before buildingMenu.shopButton is read
    /// at the end. The button lambdas in BuildHud reach saveManager and updatingManager only when
    /// clicked, so it does not matter that these are made later.
    /// </summary>
    static void BuildManagers()
    {
        all = Obj("All").AddComponent<All>();

        var cameraObject = Obj("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0, 50, 0);
        mainCamera = cameraObject.AddComponent<Camera>();
        // TouchCamera shares the camera's object and gets the Canvas right after it is made.
        touchCamera = cameraObject.AddComponent<TouchCamera>();
        Obj("EventSystem").AddComponent<EventSystem>();

        canvas = Ui("Canvas").transform;
        canvas.gameObject.AddComponent<Canvas>();
        touchCamera.canvas = canvas;
        BuildHud();

        saveManager = Obj("SaveManager").AddComponent<SaveManager>();
        levelsManager = Obj("LevelsManager").AddComponent<LevelsManager>();
        ranksManager = Obj("RanksManager").AddComponent<RanksManager>();
        soundsManager = Obj("SoundsManager").AddComponent<SoundsManager>();
        introManager = Obj("IntroManager").AddComponent<IntroManager>();
        tutorialManager = Obj("TutorialManager").AddComponent<TutorialManager>();
        buildingPlacement = Obj("BuildingPlacement").AddComponent<BuildingPlacement>();
        buildingMenu = Obj("BuildingMenu").AddComponent<BuildingMenu>();
        buildingMovement = Obj("BuildingMovement").AddComponent<BuildingMovement>();
        dragonsPlacement = Obj("DragonsPlacement").AddComponent<DragonsPlacement>();
        allDragons = Obj("AllDragons").AddComponent<AllDragons>();
        dragopediaManager = Obj("DragopediaManager").AddComponent<DragopediaManager>();
        updatingManager = Obj("UpdatingManager").AddComponent<UpdatingManager>();

        // The floating label lives on the Canvas with its own Animator, and the FloatingText
        // manager holds it as floatingText.
        var floating = Label("FloatingText", canvas);
        floating.gameObject.AddComponent<Animator>();
        floatingText = Obj("FloatingTextManager").AddComponent<FloatingText>();
        floatingText.floatingText = floating.gameObject;

        saveManager.buildingPlacement = buildingPlacement;
        saveManager.dragonPlacement = dragonsPlacement;
        saveManager.dragopediaManager = dragopediaManager;
        saveManager.allDragons = allDragons;
        saveManager.touchCamera = touchCamera;
        saveManager.exitCanvas = exitCanvas;
        saveManager.rateUsCanvas = rateUsCanvas;
        saveManager.offerButton = offerButton;
        // One hidden canvas per offer, each with a close button that hides it.
        foreach (var offer in new[] { "SpecialOfferCanvas", "DoubleStackCanvas", "SupplyDropsPackCanvas", "GoldenPackCanvas", "FollowRewardCanvas", "BonusGemsCanvas" })
        {
            var offerCanvas = Ui(offer, canvas, false);
            Btn("CloseButton", offerCanvas.transform, () => offerCanvas.SetActive(false));
            // Reflection fills the SaveManager field whose name is the offer's with a lowercase
            // first letter, so "SpecialOfferCanvas" goes into specialOfferCanvas. GetField finds
            // only public fields. If no such field exists it returns null and SetValue throws.
            typeof(SaveManager).GetField(char.ToLowerInvariant(offer[0]) + offer.Substring(1)).SetValue(saveManager, offerCanvas);
        }

        introManager.HUDCanvas = hudCanvas;
        introManager.messaggesCanvas = messagesCanvas;
        introManager.intro = intro;

        // Level 1 costs 0 and starts with an empty unlock list, so AddUnlock in the dragon area
        // has a level to add to or fall back on.
        levelsManager.allLevels.Add(new Level { level = 1, cost = 0, whatToUnlock = new System.Collections.Generic.List<Unlock>() });

        var rankInfo = Engine.Prefab("RankInfo");
        Ui("Image", rankInfo.transform).AddComponent<Image>();
        Label("Name", rankInfo.transform);
        Label("Reward", rankInfo.transform, "x per match");
        Label("Trophies", rankInfo.transform, "x - y");
        ranksManager.rankInfoPrefab = rankInfo;
        var ranksCanvas = Ui("RanksCanvas", canvas, false);
        ranksManager.content = Ui("Content", ranksCanvas.transform).transform;
        ranksManager.rankImage = Ui("RankImage", hudCanvas.transform).AddComponent<Image>();
        // A single rank, "Silver I", covers 0 to 999 trophies and pays 10 per match.
        ranksManager.allRanks.Add(new Rank { name = "Silver I", rewardPerMatch = 10, minimumTrophies = 0, maximumTrophies = 999 });

        BuildSounds();
        BuildTutorial();

        var ambient = Obj("AmbientParticles").AddComponent<ParticleSystem>();
        var emission = ambient.emission;
        // Ambient particles are emitted at a constant 20 per second, and ParticlesSaving sits on
        // the same object.
        emission.rateOverTime = new ParticleSystem.MinMaxCurve(20f);
        ambient.gameObject.AddComponent<ParticlesSaving>();

        buildingMenu.buildingPlacement = buildingPlacement;
        buildingMenu.dragonsPlacement = dragonsPlacement;
        buildingMenu.buildingMovement = buildingMovement;
        buildingMenu.floatingText = floatingText;
        buildingMenu.savingManager = saveManager;
        buildingMenu.touchCamera = touchCamera;
        buildingMenu.tutorialManager = tutorialManager;
        buildingMenu.allDragons = allDragons;
        buildingMenu.levelsManager = levelsManager;
        buildingMenu.soundsManager = soundsManager;
        buildingMenu.levelText = Label("LevelText", hudCanvas.transform);
        buildingMenu.shopButton = tutorialManager.shopButton;

        // The updating canvas is created hidden.
        updatingManager.updatingCanavs = Ui("UpdatingCanvas", canvas, false);
    }

    static void BuildHud()
    {
        hudCanvas = Ui("HUDCanvas", canvas);
        // The same SetMoney component shows coins when value is 0 and gems when value is 1.
        Label("Coins", hudCanvas.transform).gameObject.AddComponent<SetMoney>().value = 0;
        Label("Gems", hudCanvas.transform).gameObject.AddComponent<SetMoney>().value = 1;
        Label("Trophies", hudCanvas.transform).gameObject.AddComponent<TrophiesText>();
        Label("BattlePoints", hudCanvas.transform).gameObject.AddComponent<BattlePointsText>();
        var namePanel = Ui("PlayerNamePanel", hudCanvas.transform);
        namePanel.AddComponent<Image>();
        Label("PlayerName", namePanel.transform).gameObject.AddComponent<PlayerNameText>();
        // The offer button starts hidden, and SaveManager gets it as offerButton.
        offerButton = Btn("OfferButton", hudCanvas.transform, null, false).gameObject;
        messagesCanvas = Ui("MessagesCanvas", canvas);

        intro = Ui("Intro", canvas, false);
        Ui("Logo", intro.transform);
        var introCanvas = Ui("Canvas", intro.transform);
        var fade = Ui("Fade", introCanvas.transform);
        fade.AddComponent<Image>();
        fade.AddComponent<Animator>();

        exitCanvas = Ui("ExitCanvas", canvas, false);
        Btn("ConfirmButton", exitCanvas.transform, () => saveManager.Quit());
        Btn("CloseButton", exitCanvas.transform, () => exitCanvas.SetActive(false));
        rateUsCanvas = Ui("RateUsCanvas", canvas, false);
        Btn("RateButton", rateUsCanvas.transform, () => updatingManager.RateUs());
        Btn("CloseButton", rateUsCanvas.transform, () => rateUsCanvas.SetActive(false));
        // Both titles take their text from LocalizedText keys, "rate_us" and "exit_question".
        Label("Title", rateUsCanvas.transform).gameObject.AddComponent<LocalizedText>().key = "rate_us";
        Label("Title", exitCanvas.transform).gameObject.AddComponent<LocalizedText>().key = "exit_question";
    }

    static void BuildSounds()
    {
        var s = soundsManager;
        // The three sources sit on the manager's own object: one for effects, one for UI and one
        // for background music, which starts with the main music clip.
        s.source = s.gameObject.AddComponent<AudioSource>();
        s.uiSource = s.gameObject.AddComponent<AudioSource>();
        s.backgroundSource = s.gameObject.AddComponent<AudioSource>();
        s.mainMixer = new AudioMixer();
        // AudioClip.Create with one sample, one channel at 44100 Hz and no streaming gives a clip
        // 1/44100 s long.
        s.backgroundMusic = AudioClip.Create("MainMusic", 1, 1, 44100, false);
        s.battleMusic = AudioClip.Create("BattleMusic", 1, 1, 44100, false);
        s.backgroundSource.clip = s.backgroundMusic;

        settingsCanvas = Ui("SettingsCanvas", canvas, false);
        // The settings button is placed on the HUD, so BuildHud must have run.
        Btn("SettingsButton", hudCanvas.transform, () => settingsCanvas.SetActive(true));
        Btn("CloseButton", settingsCanvas.transform, () => settingsCanvas.SetActive(false));
        s.musicSlider = Setting("Music", s.DisableOrAbleMusic);
        s.effectsSlider = Setting("Effects", s.DisableOrAbleEffects);
        s.batterySavingSlider = Setting("BatterySaving", s.DisableOrAbleBatterySaving);
        s.notificationsSlider = Setting("Notifications", s.DisableOrAbleNotification);
        Btn("FeedbackButton", settingsCanvas.transform, () => updatingManager.Feedback());
        Btn("UpdateButton", settingsCanvas.transform, () => updatingManager.GoUpdating());
        Btn("RateUsButton", settingsCanvas.transform, () => updatingManager.RateUs());
    }

    /// <summary>A settings switch: its button flips the 0/1 slider, whose change runs the setting.</summary>
    static Slider Setting(string name, UnityEngine.Events.UnityAction changed)
    {
        // The listener ignores the new value v and runs the setting on every change. The paired
        // button only asks the sounds manager to invert the slider, and that change then triggers
        // the setting.
        var slider = Ui(name + "Slider", settingsCanvas.transform).AddComponent<Slider>();
        slider.onValueChanged.AddListener(v => changed());
        Btn(name + "Button", settingsCanvas.transform, () => soundsManager.InvertSlider(slider));
        return slider;
    }

    static void BuildTutorial()
    {
        var t = tutorialManager;
        t.tutorialCanvas = Ui("TutorialCanvas", canvas, false);
        t.tutorialDialog = Ui("Dialog", canvas, false);
        var box = Ui("Box", t.tutorialDialog.transform);
        Label("Text", box.transform);
        Btn("Back", box.transform, () => tutorialManager.DialogClick());
        Ui("Image", box.transform);
        t.pointer = (RectTransform)Ui("Pointer", t.tutorialCanvas.transform).transform;
        // Eleven texts, "Tutorial 0" to "Tutorial 10".
        t.tutorialTexts = new string[11];
        for (int i = 0; i < t.tutorialTexts.Length; i++) t.tutorialTexts[i] = "Tutorial " + i;
        // This shop button is shared: the building menu, the dragon placer and the dragon seller
        // all read it.
        t.shopButton = Btn("ShopButton", hudCanvas.transform).gameObject;
        t.battleButton = Btn("BattleButton", hudCanvas.transform).gameObject;
        t.dragopediaButton = Btn("DragopediaButton", hudCanvas.transform).gameObject;
    }
}
