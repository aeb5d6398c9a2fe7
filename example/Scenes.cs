/*
 * Builds the game's scenes in code, creating each object and wiring the references its components
 * expect, and registers the builders and the sound asset with Host. BuildMain creates top-level
 * objects through Root, inactive and recorded in roots, and templates through Prefab under one
 * inactive holder; UI parts hang under Canvas/Content. Fill gives the remaining public
 * engine-typed fields named placeholder children or assets. Fields of the game's own types are
 * assigned explicitly. Only the final loop activates the roots, so no component wakes while its
 * references are empty, and Root and Prefab work only during a build.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The game's scenes as the engine would load them: 0 the game, 1 the tutorial. Prefabs sit under
/// an inactive holder; art and sound are blank placeholders. Each root is built inactive and
/// activated at the end, so every field is wired before Awake, as in a loaded scene.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// One shared placeholder sprite, used wherever a distinct sprite isn't needed.
    /// </summary>
    public static readonly Sprite Blank = new Sprite { name = "Blank" };
    /// <summary>
    /// One blank half-second clip per sound, so that sounds are told apart.
    /// </summary>
    public static readonly PaperSounds Sounds = MakeSounds();

    /// <summary>
    /// Holder for every template. Because it is inactive, components on its children never wake.
    /// </summary>
    static Transform prefabs;
    /// <summary>
    /// Every object made by Root in the current build, in creation order; BuildMain's last step
    /// activates them.
    /// </summary>
    static List<GameObject> roots;

    /// <summary>
    /// What the build settings and Resources hold: call it after Host.Reset, then Host.LoadScene(0).
    /// </summary>
    public static void RegisterAll()
    {
        // Only registers the builders by index and name; nothing is built here.
        Host.RegisterScene(0, "Main", BuildMain);
        Host.RegisterScene(1, "Tuto", BuildTuto);
        // The same PaperSounds instance is registered here and handed to SoundManager in
        // BuildMain, so both see the same clips.
        Host.RegisterResource("SoundParameters", Sounds);
    }

    /// <summary>
    /// The tutorial scene holds only a tagged camera and its manager. They are created active,
    /// unlike BuildMain's roots.
    /// </summary>
    public static void BuildTuto()
    {
        GameObject camera = Go("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        Go("TutoManager", null, typeof(TutoManager));
    }

    public static void BuildMain()
    {
        // Fresh lists and a fresh holder for each build, so a later build never reactivates
        // objects from an earlier one.
        roots = new List<GameObject>();
        prefabs = new GameObject("Prefabs").transform;
        // Switched off before any template is added under it.
        prefabs.gameObject.SetActive(false);

        // Roots are activated in the order they are created here, so the managers come first.
        Root("SoundManager", typeof(SoundManager)).GetComponent<SoundManager>().m_parameters = Sounds;
        MusicManager music = Root("MusicManager", typeof(MusicManager)).GetComponent<MusicManager>();
        // Fill gives MusicManager its clips and child objects by field name.
        Fill(music, music.transform);
        Root("ModeManager", typeof(ModeManager));
        Root("RemoteSettingsManager", typeof(RemoteSettingsManager));
        Root("ColorManager", typeof(ColorManager));
        // BuildAvatars fills the controller's avatar list while it is still inactive.
        BuildAvatars(Root("AvatarController", typeof(AvatarController)).GetComponent<AvatarController>());
        QuestManager quests = Root("QuestManager", typeof(QuestManager)).GetComponent<QuestManager>();
        Root("AdManager", typeof(AdManager));
        Root("AnalyticsManager", typeof(AnalyticsManager));
        Root("IAPManager", typeof(IAPManager));
        Root("ChallengeManager", typeof(ChallengeManager));

        GameObject camera = Root("Main Camera", typeof(Camera), typeof(VignetteAndChromaticAberration), typeof(IPhoneXScript), typeof(CameraVignettage));
        camera.tag = "MainCamera";
        // At z -10 the camera sits in front of sprites at z 0. An orthographic size of 15 is half
        // the visible height in world units.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.GetComponent<Camera>().orthographicSize = 15;
        // The vignette field points at the camera object itself.
        camera.GetComponent<CameraVignettage>().vignette = camera;
        Root("Background", typeof(MeshFilter), typeof(Background)).GetComponent<MeshFilter>().mesh.vertices = new Vector3[4];

        GameObject canvas = Root("Canvas");
        // Sized to the 1080 x 1920 screen whose centre Swipe presses.
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        RectTransform content = Go("Content", canvas.transform).GetComponent<RectTransform>();
        camera.GetComponent<IPhoneXScript>().canvasContent = content;

        // Popups shared by the menu, the round and the game-over screen.
        GameObject avatarPopUp = Off(Go("AvatarPopUp", content));
        // The popup component sits on a child. Its container field points to the inactive parent
        // rather than to the component's own object.
        AvatarPopUp popUp = Add<AvatarPopUp>("Popup", avatarPopUp.transform);
        popUp.container = avatarPopUp;
        Fill(popUp, avatarPopUp.transform);
        // start and end were created as children by Fill, then placed 1200 above and below the
        // centre, beyond the canvas's 960 half-height.
        popUp.start.localPosition = new Vector3(0, 1200, 0);
        popUp.end.localPosition = new Vector3(0, -1200, 0);

        GameObject transition = Go("GameOverTransition", content, typeof(Animator), typeof(GameOverTransition));
        // Animation events on the "Play" clip call SwitchToMenu at 0.5 s and Deactivate at 1 s.
        transition.GetComponent<Animator>().AddEvent("Play", 0.5f, "SwitchToMenu");
        transition.GetComponent<Animator>().AddEvent("Play", 1f, "Deactivate");

        // The GameOver object itself stays active; its Panel child starts off.
        GameOver gameOver = Add<GameOver>("GameOver", content);
        gameOver.gameOver = Off(Go("Panel", gameOver.transform, typeof(Animator)));
        Transform panel = gameOver.gameOver.transform;
        gameOver.scoreBar = Go("ScoreBar", panel, typeof(Image)).GetComponent<RectTransform>();
        gameOver.gameOverTransition = transition;
        // The level-up component is created first, then its object is switched off; GameOver keeps
        // both the component and the object.
        gameOver.levelUpPopUpScript = Add<LevelUpPopUp>("LevelUpPopUp", panel);
        gameOver.levelUpPopUp = Off(gameOver.levelUpPopUpScript.gameObject);
        // The same popup instance that GameManager receives below.
        gameOver.avatarPopUp = avatarPopUp;
        gameOver.avatarPopUpScript = popUp;
        // Runs last, so only fields still null after the hand wiring get placeholders, created
        // under the panel.
        Fill(gameOver, panel);

        // In the rater group, raterPopup is the UIRater's own object, while the review and thank
        // popups start switched off.
        Dalmevan.Rater rater = Add<Dalmevan.Rater>("Rater", content);
        rater.androidApplicationId = "com.example.game";
        Dalmevan.UIRater uiRater = Add<Dalmevan.UIRater>("RaterPopup", rater.transform);
        rater.raterPopup = uiRater.gameObject;
        rater.reviewPopup = Off(Go("ReviewPopup", rater.transform, typeof(Dalmevan.Review)));
        rater.thankPopup = Off(Go("ThankPopup", rater.transform));
        Fill(rater.reviewPopup.GetComponent<Dalmevan.Review>(), rater.reviewPopup.transform);
        uiRater.greyScale = Go("GreyScale", uiRater.transform, typeof(Image), typeof(Button));
        // The star template lives under the prefab holder and is filled there.
        uiRater.starPrefab = Prefab("Star", typeof(Image), typeof(Button), typeof(Dalmevan.Star));
        Fill(uiRater.starPrefab.GetComponent<Dalmevan.Star>(), uiRater.starPrefab.transform);
        Fill(uiRater, uiRater.transform);

        UIManager ui = Root("UIManager", typeof(UIManager)).GetComponent<UIManager>();
        // raterPrefab refers to the rater object already placed under Content, not to a template.
        ui.raterPrefab = rater.gameObject;
        // BuildMenu must run before the CellManager and GameManager wiring, because cells.menu and
        // game.Score read ui.menu and ui.scoreObject, which it sets.
        BuildMenu(ui, canvas, content, camera, quests);
        // Must come after BuildMenu, which creates quests.missionContainer, where the visible
        // slots go.
        BuildQuests(quests);

        Root("TileContainer");
        Root("BotContainer");
        CellManager cells = Root("CellManager", typeof(CellManager)).GetComponent<CellManager>();
        // An 80 by 80 grid of cells.
        cells.hCells = 80;
        cells.vCells = 80;
        cells.tilePrefab = Prefab("Tile", typeof(SpriteRenderer));
        cells.wallPrefab = Prefab("Wall", typeof(SpriteRenderer));
        cells.wallTBPrefab = Prefab("WallTB", typeof(SpriteRenderer));
        cells.tileCapturedSprite = Blank;
        cells.menu = ui.menu;

        GameManager game = Root("GameManager", typeof(GameManager)).GetComponent<GameManager>();
        game.trailPrefab = Prefab("Trail", typeof(SpriteRenderer), typeof(Trail));
        game.trailPrefab.GetComponent<SpriteRenderer>().sprite = Blank;
        // GameManager and CellManager share one Player template, which also carries IA.
        game.botPrefab = cells.botPrefab = Prefab("Player", typeof(SpriteRenderer), typeof(Player), typeof(IA));
        game.botPrefab.GetComponent<SpriteRenderer>().sprite = Blank;
        Player bot = game.botPrefab.GetComponent<Player>();
        // The crown starts hidden; the pseudo text is visible.
        bot.crown = Off(Go("Crown", bot.transform, typeof(SpriteRenderer)));
        bot.pseudo = Go("Pseudo", bot.transform, typeof(TextMesh), typeof(MeshRenderer));
        game.Score = ui.scoreObject;
        game.scoresContainer = Go("ScoresContainer", ui.scoreObject.transform);
        // Five score rows plus a separate row for the player, all under ScoresContainer.
        for (int i = 0; i < 5; i++)
        {
            game.playersScoreSlot.Add(Row("Row" + i, game.scoresContainer.transform));
        }
        game.scoreSlotPlayer = Row("PlayerRow", game.scoresContainer.transform);
        game.highScoreContainer = Go("HighScoreContainer", ui.scoreObject.transform);
        game.highScore = Row("HighScore", game.highScoreContainer.transform);
        game.scoreOverHighScore = Row("ScoreOverHighScore", game.highScoreContainer.transform);
        // Both counters start hidden under Content, each with a Text child.
        game.killCounterObject = Off(Go("KillCounter", content));
        game.killCounterText = Add<Text>("Text", game.killCounterObject.transform);
        game.DiamondCounterObject = Off(Go("DiamondCounter", content));
        game.DiamondCounterText = Add<Text>("Text", game.DiamondCounterObject.transform);
        game.scoreSlotOriginalSprite = game.highScoreOriginalSprite = Blank;
        game.popupGameFinished = Prefab("PopupGameFinished");
        game.avatarPopUp = avatarPopUp;
        game.avatarPopUpScript = popUp;
        game.challengeBar = Add<ChallengeBar>("ChallengeBar", content);

        Root("HapticsDemo", typeof(iOSHapticFeedbackExample));

        // Last step: activates the roots in creation order. Children created active wake with
        // their root, and anything switched off by Off stays off.
        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    /// <summary>
    /// Needs the canvas, content and camera from BuildMain. It sets quests.missionContainer, which
    /// BuildQuests relies on.
    /// </summary>
    static void BuildMenu(UIManager ui, GameObject canvas, Transform content, GameObject camera, QuestManager quests)
    {
        ui.Canvas = canvas;
        ui.vignetteEffect = camera.GetComponent<VignetteAndChromaticAberration>();
        ui.menu = Go("Menu", content);
        Transform menu = ui.menu.transform;
        ui.menuOverCrossPromo = Go("MenuOverCrossPromo", content);
        InputField nickname = Add<InputField>("Nickname", ui.menuOverCrossPromo.transform);
        // The input field's text is rendered by a Text child.
        nickname.textComponent = Add<Text>("NicknameText", nickname.transform);
        Go("PlayButton", menu, typeof(Image), typeof(Button), typeof(ButtonAnim));
        ui.currentAvatar = Go("CurrentAvatar", menu, typeof(AnimPlayer));
        ui.menuBackground = Go("MenuBackground", menu, typeof(Image));
        // Mode buttons start inactive; only hard and insane get a Lock child.
        ui.buttonNormal = ModeButton("ButtonNormal", menu, false);
        ui.buttonHard = ModeButton("ButtonHard", menu, true);
        ui.buttonInsane = ModeButton("ButtonInsane", menu, true);
        ui.mission = Go("Mission", menu, typeof(Animator));
        ui.missionChevronG = Go("ChevronG", ui.mission.transform);
        ui.missionChevronD = Go("ChevronD", ui.mission.transform);
        quests.missionContainer = Go("MissionContainer", ui.mission.transform);
        ui.missionNew = Go("MissionNew", menu, typeof(Animator));
        Add<Text>("Text", ui.missionNew.transform);
        ui.soundButton = Add<SoundButton>("SoundButton", content);
        Fill(ui.soundButton, ui.soundButton.transform);
        // The menu and in-game positions mirror each other vertically, at y 850 and -850.
        ui.soundButton.menuPosition = new Vector2(450, 850);
        ui.soundButton.gamePosition = new Vector2(450, -850);

        ui.controlMenu = Off(Go("ControlMenu", content));
        // Each of the three control layouts is a container with a Selected image and a Button, all
        // under the hidden ControlMenu.
        ui.swipeContainer = Pad("Swipe", ui.controlMenu.transform);
        ui.rightPadContainer = Pad("RightPad", ui.controlMenu.transform);
        ui.leftPadContainer = Pad("LeftPad", ui.controlMenu.transform);
        ui.controlLeft = Off(Go("ControlLeft", content, typeof(Button)));
        ui.controlRight = Off(Go("ControlRight", content, typeof(Button)));
        ui.scoreObject = Off(Go("Scores", content));
        ui.heart = Off(Go("Heart", content, typeof(Animator)));
        ui.extraLifePopupRoot = Go("ExtraLifePopupRoot", content);
        ui.extraLifeBackground = Off(Go("ExtraLifeBackground", content));
        ui.extraLifePopup = Go("ExtraLifePopup", ui.extraLifeBackground.transform, typeof(Animator));
        ui.multiplierPopup = Off(Go("MultiplierPopup", content, typeof(Animator)));

        // Every popup template is built under the prefab holder.
        ui.InventoryPopupPrefab = InventoryPopup();
        ui.InventoryMissionPopupPrefab = InventoryMissionPopup();
        ui.ChallengePopupPrefab = Prefab("ChallengePopup", typeof(ChallengeUI)).GetComponent<ChallengeUI>();
        Fill(ui.ChallengePopupPrefab, ui.ChallengePopupPrefab.transform);
        ui.boutiquePopupPrefab = Prefab("BoutiquePopup", typeof(Animator));
        ui.confirmAchatPopupPrefab = Prefab("ConfirmAchatPopup");

        // The rest of the menu: bars, texts, buttons, the background sprites.
        Fill(ui, menu);
        // These three objects exist only because the Fill just above created them, so they can be
        // switched off only after it.
        Off(ui.rater);
        Off(ui.challengeButton);
        Off(ui.GDPRButton);
    }

    static void BuildQuests(QuestManager quests)
    {
        // Three visible mission slots under the container BuildMenu made; the slot template goes
        // under the prefab holder.
        quests.UISlots = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            quests.UISlots.Add(Slot("Slot" + i, quests.missionContainer.transform));
        }
        quests.slotPrefab = Slot("QuestSlot", prefabs);
        quests.popupPrefab = Prefab("QuestValidPopup", typeof(QuestValidPopup));
        Fill(quests.popupPrefab.GetComponent<QuestValidPopup>(), quests.popupPrefab.transform);

        quests.popupRecapPrefab = Prefab("QuestRecapPopup", typeof(Animator), typeof(QuestRecapPopup));
        QuestRecapPopup recap = quests.popupRecapPrefab.GetComponent<QuestRecapPopup>();
        recap.container = Go("Container", recap.transform).transform;
        // The recap popup has three fixed slots, each with an icon and a description.
        recap.slots = new QuestRecapPopup.Slot[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = Go("Slot" + i, recap.container);
            recap.slots[i] = new QuestRecapPopup.Slot { slot = slot, icon = Add<Image>("Icon", slot.transform), description = Add<Text>("Description", slot.transform) };
        }

        // Each quest's reward id matches an avatar id passed to Skin in BuildAvatars.
        List<GameObject> q = quests.questPrefabs = new List<GameObject>();
        AddQuest(q, typeof(QuestChallenge), "Complete {OBJECTIVE} challenges", 1, "id_CAR");
        AddQuest(q, typeof(QuestDieAtPc), "End a round at exactly {OBJECTIVE}%", 5, "id_DUCK");
        AddQuest(q, typeof(QuestDieOnWallXTimes), "Hit a wall {OBJECTIVE} times", 3, "id_CUPCAKE");
        ((QuestDieWithAvatar)AddQuest(q, typeof(QuestDieWithAvatar), "Play a round as the duck", 1, "id_PASTEQUE")).avatars.Add("id_DUCK");
        ((QuestDieWithAvatarXTime)AddQuest(q, typeof(QuestDieWithAvatarXTime), "Play {OBJECTIVE} rounds as the car", 3, "id_MAKI")).avatars.Add("id_CAR");
        AddQuest(q, typeof(QuestDoXpcOnce), "Reach {OBJECTIVE}% in one round", 25, "id_PEGASUS_25");
        AddQuest(q, typeof(QuestDoXPc), "Conquer {OBJECTIVE}% in all", 50, "id_PEGASUS_50");
        AddQuest(q, typeof(QuestEarnXCoinsAtOnce), "Earn {OBJECTIVE} coins in one round", 100, "id_CAR");
        AddQuest(q, typeof(QuestKillCop), "Catch {OBJECTIVE} cops", 3, "id_DUCK");
        ((QuestKillNickname)AddQuest(q, typeof(QuestKillNickname), "Play a round named Ghost", 1, "id_CUPCAKE")).objectivestr = "Ghost";
        AddQuest(q, typeof(QuestKillXPlayer), "Kill {OBJECTIVE} players", 10, "id_PASTEQUE");
        AddQuest(q, typeof(QuestKingslayer), "Kill the king", 1, "id_MAKI");
        AddQuest(q, typeof(QuestMakeXTurn), "Make {OBJECTIVE} turns in one trail", 10, "id_CAR");
        AddQuest(q, typeof(QuestNbParties), "Play {OBJECTIVE} rounds", 100, "id_PEGASUS_100");
        AddQuest(q, typeof(QuestOpenShop), "Open the shop", 1, "id_DUCK");
        AddQuest(q, typeof(QuestPacifist), "Reach {OBJECTIVE}% without killing", 5, "id_CUPCAKE");
        // The hour bounds are set on the typed component that AddQuest returns.
        QuestPlayBetweenXhAndYh hours = (QuestPlayBetweenXhAndYh)AddQuest(q, typeof(QuestPlayBetweenXhAndYh), "Play before {Y}h or after {X}h", 1, "id_PASTEQUE");
        hours.minHour = 8;
        hours.maxHour = 20;
        AddQuest(q, typeof(QuestPlayXConsecutiveDays), "Play {OBJECTIVE} days in a row", 3, "id_MAKI");
        AddQuest(q, typeof(QuestStealXZone), "Steal {OBJECTIVE}% from other players", 5, "id_CAR");
        AddQuest(q, typeof(QuestSurviveOutside), "Stay {OBJECTIVE} seconds out of your zone", 10, "id_DUCK");
        AddQuest(q, typeof(QuestTakeXCorners), "Take {OBJECTIVE} corners", 2, "id_CUPCAKE");
        AddQuest(q, typeof(QuestUnlockSuperBonus), "Unlock the super bonus", 1, "id_PASTEQUE");
        AddQuest(q, typeof(QuestWin1Coin), "Earn exactly {OBJECTIVE} coin in one round", 1, "id_MAKI");
        AddQuest(q, typeof(QuestBeatHighScore), "Beat your best score {OBJECTIVE} times", 2, "id_CAR");
        AddQuest(q, typeof(QuestBuyXAvatars), "Own {OBJECTIVE} avatars", 3, "id_DUCK");
    }

    /// <summary>
    /// Returns the component so callers can set fields of the quest subtype.
    /// </summary>
    static Quest AddQuest(List<GameObject> list, Type type, string description, int objective, string reward)
    {
        // Each quest prefab is named after its type and carries a Text with the description, a
        // SpriteRenderer and the quest component.
        GameObject go = Prefab(type.Name, typeof(Text), typeof(SpriteRenderer), type);
        go.GetComponent<Text>().text = description;
        go.GetComponent<SpriteRenderer>().sprite = Blank;
        // GetComponent(type) returns a Component; the cast holds because every type passed here
        // derives from Quest.
        Quest quest = (Quest)go.GetComponent(type);
        quest.objective = objective;
        quest.avatarReward = reward;
        list.Add(go);
        return quest;
    }

    static void BuildAvatars(AvatarController controller)
    {
        controller.colorCubePrefab = Prefab("ColorCube", typeof(Image), typeof(Animator));
        List<AvatarStruct> list = controller.avatarList;
        Skin(list, "id_RANDCOLOR", "Random colour", 0);
        Skin(list, "id_CAR", "Car", 500);
        Skin(list, "id_DUCK", "Duck", 500);
        Skin(list, "id_CUPCAKE", "Cupcake", 1000);
        Skin(list, "id_PASTEQUE", "Watermelon", 1000);
        Skin(list, "id_MAKI", "Maki", 1500);
        Skin(list, "id_PEGASUS_25", "Pegasus", 0);
        Skin(list, "id_PEGASUS_50", "Silver Pegasus", 0);
        Skin(list, "id_PEGASUS_100", "Golden Pegasus", 0);
        // Skin returns the entry it added, and AvatarStruct is a reference type, so setting fields
        // afterwards changes the listed entry.
        AvatarStruct robot = Skin(list, "id_ROBOT", "Robot", 1000);
        robot.unlockableByScore = true;
        robot.percentageToUnlock = 10;
        Skin(list, "id_SNOWMAN", "Snowman", 2000).specialEvent = SpecialEvent.Christmas;
    }

    static AvatarStruct Skin(List<AvatarStruct> list, string id, string name, int price)
    {
        // Each skin is a prefab named by its id, with inventory, born and explosion templates
        // named by the id plus a suffix.
        GameObject prefab = Prefab(id, typeof(SpriteRenderer), typeof(Animator), typeof(Avatar));
        Avatar avatar = prefab.GetComponent<Avatar>();
        avatar.color = Color.white;
        avatar.InventoryPrefab = Prefab(id + "_Inventory", typeof(Image), typeof(Animator));
        avatar.bornAnimation = Prefab(id + "_Born");
        avatar.explosion = Prefab(id + "_Explosion");
        // Fill comes after the hand wiring, so it leaves those templates alone.
        Fill(avatar, prefab.transform);
        AvatarStruct entry = new AvatarStruct { idText = id, name = name, prefab = prefab, price = price };
        list.Add(entry);
        return entry;
    }

    static GameObject InventoryPopup()
    {
        GameObject popup = Prefab("InventoryPopup", typeof(Animator), typeof(InventoryController));
        InventoryController inventory = popup.GetComponent<InventoryController>();
        // The controller's InventoryPopupPrefab points at its own popup template.
        inventory.InventoryPopupPrefab = popup;
        RectTransform viewport = Go("Viewport", popup.transform).GetComponent<RectTransform>();
        // The viewport is 1080 wide, the canvas width, and 300 tall; the placeholder is 200
        // square.
        viewport.sizeDelta = new Vector2(1080, 300);
        inventory.MyPanel = Go("Panel", viewport).GetComponent<RectTransform>();
        inventory.PlaceHolderRectTransform = Go("PlaceHolder", inventory.MyPanel).GetComponent<RectTransform>();
        inventory.PlaceHolderRectTransform.sizeDelta = new Vector2(200, 200);
        inventory.NextUnlockPrefab = Prefab("NextUnlockItem");
        inventory.LockedItemPrefab = Prefab("LockedItem");
        inventory.ItemPrefab = Prefab("InventoryItem", typeof(Animator), typeof(InventoryItemController));
        Transform item = inventory.ItemPrefab.transform;
        // These named children are made before Fill, which only adds new children and never looks
        // up existing ones.
        Go("Avatar", item);
        Transform lockText = Go("Text", Go("Lock panel", item).transform).transform;
        Go("50%", lockText, typeof(Text));
        Go("50% (1)", lockText, typeof(Text));
        Fill(item.GetComponent<InventoryItemController>(), item);
        return popup;
    }

    static GameObject InventoryMissionPopup()
    {
        GameObject popup = Prefab("InventoryMissionPopup", typeof(Animator), typeof(InventoryQuestController));
        InventoryQuestController inventory = popup.GetComponent<InventoryQuestController>();
        inventory.InventoryContainer = Go("Container", popup.transform).transform;
        inventory.InventoryElementPrefab = Prefab("InventoryQuestItem", typeof(Animator), typeof(InventoryQuestItemController));
        Go("Avatar", inventory.InventoryElementPrefab.transform);
        inventory.InventoryQuestInfosPrefab = Prefab("InventoryQuestInfos", typeof(Animator), typeof(InventoryQuestInfos));
        Fill(inventory.InventoryQuestInfosPrefab.GetComponent<InventoryQuestInfos>(), inventory.InventoryQuestInfosPrefab.transform);
        return popup;
    }

    /// <summary>
    /// Normal mode is always open, so its button has no "Lock".
    /// </summary>
    static GameObject ModeButton(string name, Transform parent, bool lockable)
    {
        GameObject button = Off(Go(name, parent, typeof(Image), typeof(Button)));
        // The label text is the button's own name.
        Add<Text>("Text", button.transform).text = name;
        Go("Barre", button.transform, typeof(Image));
        if (lockable)
        {
            Go("Lock", button.transform, typeof(Image));
        }
        return button;
    }

    static GameObject Pad(string name, Transform parent)
    {
        GameObject pad = Go(name, parent);
        Go("Selected", pad.transform, typeof(Image));
        Go("Button", pad.transform, typeof(Image), typeof(Button));
        return pad;
    }

    static GameObject Row(string name, Transform parent)
    {
        // A ScoreSlot on its own object, with its parts added by Fill.
        ScoreSlot row = Add<ScoreSlot>(name, parent);
        Fill(row, row.transform);
        return row.gameObject;
    }

    static GameObject Slot(string name, Transform parent)
    {
        QuestSlot slot = Add<QuestSlot>(name, parent);
        Fill(slot, slot.transform);
        return slot.gameObject;
    }

    /// <summary>
    /// Wires each public field still empty: a blank sprite or clip named after the field, or a child
    /// named after it holding the engine part it asks for (GameObject, Transform, Text, Image, Animator ...).
    /// The game's own components are wired by hand.
    /// </summary>
    static void Fill(Component component, Transform parent)
    {
        // Only public instance fields are visited; non-public fields are never touched.
        foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            // Fields already set by hand, or marked HideInInspector, are skipped; that is why
            // callers run Fill after their own wiring.
            if (f.GetValue(component) != null || f.IsDefined(typeof(HideInInspector), false))
            {
                continue;
            }
            if (t == typeof(Sprite))
            {
                // Each sprite is new and named after its field, so sprites can be told apart by
                // name.
                f.SetValue(component, new Sprite { name = f.Name });
            }
            else if (t == typeof(AudioClip))
            {
                f.SetValue(component, Clip(f.Name));
            }
            else if (t == typeof(GameObject))
            {
                // A new child, named after the field, is created under parent.
                f.SetValue(component, Go(f.Name, parent));
            }
            else if (typeof(Transform).IsAssignableFrom(t))
            {
                // Covers Transform and any type derived from it.
                f.SetValue(component, Go(f.Name, parent).transform);
            }
            else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(GameObject).Assembly)
            {
                // Only component types from the assembly that defines GameObject are created here;
                // every other component field stays null unless wired by hand.
                f.SetValue(component, Go(f.Name, parent, t).GetComponent(t));
            }
        }
    }

    static GameObject Go(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the child's local position, rotation and scale at their defaults
            // relative to the parent.
            go.transform.SetParent(parent, false);
        }
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        // The component sits on its own new child of parent.
        return Go(name, parent, typeof(T)).GetComponent<T>();
    }

    static GameObject Root(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // Root objects have no parent and are made inactive before any component is added, so none
        // of them wakes until BuildMain's final loop.
        go.SetActive(false);
        roots.Add(go);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        // Placed under the inactive holder, so templates never become active in the hierarchy.
        return Go(name, prefabs, components);
    }

    static GameObject Off(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static AudioClip Clip(string name)
    {
        // 22050 samples at 44100 Hz on one channel make half a second of silence.
        return AudioClip.Create(name, 22050, 1, 44100, false);
    }

    /// <summary>
    /// Runs once, when the static Sounds field is initialised.
    /// </summary>
    static PaperSounds MakeSounds()
    {
        PaperSounds sounds = ScriptableObject.CreateInstance<PaperSounds>();
        sounds.name = "SoundParameters";
        // Every public AudioClip field of PaperSounds gets its own clip, named after the field.
        foreach (FieldInfo f in typeof(PaperSounds).GetFields())
        {
            if (f.FieldType == typeof(AudioClip))
            {
                f.SetValue(sounds, Clip(f.Name));
            }
        }
        return sounds;
    }
}
