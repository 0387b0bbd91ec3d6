// Plays the part of the Unity scene: builds in code what the game's scene holds, gives every script's
// serialized field its object and every button the listeners the scene gives it.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the whole UI tree in code under one Canvas root and wires each script to its objects. The
/// order in which siblings are made is also their draw order: Host.Covered treats an active later
/// sibling with a sized image as lying above.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Root transform of the built tree; Host walks it and names every object by its path below it.
    /// </summary>
    public static Transform Canvas;
    /// <summary>
    /// Host.Drag sends its pointer events straight to this component.
    /// </summary>
    public static Recycling Recycling;

    /// <summary>
    /// Size given to every Panel; a positive width is what lets Host.Covered count a panel as
    /// covering.
    /// </summary>
    private static readonly Vector2 s_ScreenSize = new Vector2(1920, 1080);

    /// <summary>
    /// Canvas children come in this order: Camera, Managers, Main, Blocker, the five other windows,
    /// RecyclingScreen, QuestPanel, NextDayFade, Title, Prefabs. Each panel covers what was made
    /// before it.
    /// </summary>
    public static void Build()
    {
        // The root stays inactive until everything is wired, as Unity sets serialized fields before Awake.
        var tmpRoot = new GameObject("Canvas");
        // Deactivated before any component is added, because AddComponent syncs at once and would
        // send Awake to a script on an active root.
        tmpRoot.SetActive(false);
        Canvas = tmpRoot.transform;
        var tmpRaycaster = tmpRoot.AddComponent<GraphicRaycaster>();
        var tmpCanvas = tmpRoot.AddComponent<Canvas>();
        tmpCanvas.worldCamera = Add<Camera>("Camera", Canvas);

        GameObject tmpManagers = Make("Managers", Canvas);
        // All five manager scripts share one object, so on activation each gets Awake and OnEnable
        // in this order, one script after the other.
        var game = tmpManagers.AddComponent<GameManager>();
        tmpManagers.AddComponent<SaveManager>();
        var quest = tmpManagers.AddComponent<QuestManager>();
        var field = tmpManagers.AddComponent<FieldManager>();
        var quiz = tmpManagers.AddComponent<Quiz>();

        // main window
        GameObject main = Window("Main");
        string[] tmpMeters = { "Health", "Economy", "Environment", "Community" };
        game.ValueSlider = new Slider[4];
        game.ValueIcons = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            game.ValueSlider[i] = Add<Slider>(tmpMeters[i], main.transform);
            game.ValueSlider[i].fillRect = (RectTransform)Add<Image>("Fill", game.ValueSlider[i].transform).transform;
            game.ValueIcons[i] = Add<Image>(tmpMeters[i] + "Icon", main.transform);
        }
        game.MoneyText = Text("Money", main.transform);
        game.LeftDaysText = Text("Days", main.transform);
        // Null here and assigned further down; the Recycling button's lambda reads the variable
        // when clicked, so by then it holds the screen.
        GameObject tmpRecyclingScreen = null;
        // The numbers passed to OpenWindow index game.Windows as set below: 1 market, 2 field, 4
        // inventory.
        game.ProductionButtons = new Button[]
        {
            MakeButton("Market", main.transform, () => game.OpenWindow(1)),
            MakeButton("Field", main.transform, () => game.OpenWindow(2)),
            MakeButton("Inventory", main.transform, () => game.OpenWindow(4)),
            MakeButton("Recycling", main.transform, () => tmpRecyclingScreen.SetActive(true))
        };
        Button tmpQuizButton = MakeButton("Quiz", main.transform, () =>
        {
            game.OpenWindow(3);
            quiz.StartQuiz();
        });
        // Hidden at start; the same button goes to both Quiz and QuestManager below, and
        // QuestManager decides when it shows.
        tmpQuizButton.gameObject.SetActive(false);
        Button tmpNextDayButton = MakeButton("NextDay", main.transform, game.NextDay);
        MakeButton("Menu", main.transform, () => game.OpenWindow(5));

        // Made right after Main, so while active it covers Main's buttons, and every window made
        // later stays clickable.
        game.Blocker = Panel("Blocker", Canvas).gameObject;
        game.Blocker.SetActive(false);

        // market window
        GameObject tmpMarket = Window("MarketWindow");
        var shop = tmpMarket.AddComponent<Shop>();
        for (int i = 0; i < 5; i++)
        {
            // Copied on each pass, because a lambda would otherwise capture the single loop
            // variable i, and every tab would open tab 5 once the loop ends.
            int tmpTab = i;
            MakeButton("Tab" + i, tmpMarket.transform, () => shop.OpenTab(tmpTab));
        }
        var tmpIcons = new Image[4];
        var tmpNames = new TextMeshProUGUI[4];
        var tmpPrices = new TextMeshProUGUI[4];
        for (int i = 0; i < 4; i++)
        {
            int tmpSlot = i;
            // The same index i goes into all three arrays and into both callbacks, so a slot's
            // icon, name, price, Buy and Info always agree.
            Transform tmpSlotObject = Make("Slot" + i, tmpMarket.transform).transform;
            tmpIcons[i] = Add<Image>("Icon", tmpSlotObject);
            tmpNames[i] = Text("Name", tmpSlotObject);
            tmpPrices[i] = Text("Price", Make("PriceBox", tmpSlotObject).transform);
            MakeButton("Buy" + i, tmpSlotObject, () => shop.BuyResource(tmpSlot));
            MakeButton("Info" + i, tmpSlotObject, () => shop.ShowResourceInformation(tmpSlot));
        }
        Set(shop, "m_ResourceIcon", tmpIcons);
        Set(shop, "m_ResourceText", tmpNames);
        Set(shop, "m_PriceText", tmpPrices);
        Back(tmpMarket, game);
        // Made after the slots and Back, so while shown it covers them, and only InfoClose inside
        // it can be clicked.
        GameObject tmpInfo = Panel("Info", tmpMarket.transform).gameObject;
        Set(shop, "m_InfoObject", tmpInfo);
        Set(shop, "m_InfoAnimation", tmpInfo.AddComponent<Animation>());
        Set(shop, "m_InfoHeader", Text("Header", tmpInfo.transform));
        Set(shop, "m_InfoOrigin", Text("Origin", tmpInfo.transform));
        Set(shop, "m_InfoText", Text("Text", tmpInfo.transform));
        Set(shop, "m_InfoOriginIcon", Add<Image>("Flag", tmpInfo.transform));
        Set(shop, "m_InfoResourceIcon", Add<Image>("Icon", tmpInfo.transform));
        MakeButton("InfoClose", tmpInfo.transform, shop.CloseResourceInformation);
        tmpInfo.SetActive(false);

        // field window: field 0 grows vegetables, field 1 fruit, field 2 holds the chicken
        GameObject tmpFieldWindow = Window("FieldWindow");
        // Row i lists the seeds of field i. A seed of -1 makes a button named PlantWaste, any
        // other seed one named Plant plus the number, e.g. Plant9.
        int[][] tmpSeeds = { new[] { 9, 10, 11, 12 }, new[] { 5, 6, 7, 8 }, new[] { 1, 2, 3, 4, -1 } };
        var tmpFieldImages = new Image[3];
        var tmpPickers = new Animation[3];
        var tmpPins = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            int tmpField = i;
            // Index i names the same field in m_Images, m_Animation, m_Transforms and
            // m_ResourcePins.
            tmpFieldImages[i] = MakeButton("Field" + i, tmpFieldWindow.transform, () => field.HandleClick(tmpField)).image;
            tmpPickers[i] = Add<Animation>("Products" + i, tmpFieldWindow.transform);
            Make("Arrow", tmpPickers[i].transform);
            // The picker is closed until its clip fades it in, and nothing animates here.
            GameObject tmpPicker = Make("Picker", tmpPickers[i].transform);
            tmpPicker.transform.localScale = new Vector3(0, 0, 0);
            foreach (int seed in tmpSeeds[i])
            {
                MakeButton(seed == -1 ? "PlantWaste" : "Plant" + seed, tmpPicker.transform, () => field.StartProduction(seed));
            }
            // FieldManager gets the Icon images, while their holders start hidden.
            GameObject tmpPinHolder = Make("Pin" + i, tmpFieldWindow.transform);
            tmpPins[i] = Add<Image>("Icon", tmpPinHolder.transform);
            tmpPinHolder.SetActive(false);
        }
        Set(field, "m_Images", tmpFieldImages);
        Set(field, "m_Animation", tmpPickers);
        Set(field, "m_Transforms", Array.ConvertAll(tmpPickers, obj => obj.transform));
        Set(field, "m_ResourcePins", tmpPins);
        Set(field, "m_FieldParts", new[] { Add<Image>("FieldPart", tmpFieldWindow.transform) });
        Back(tmpFieldWindow, game);

        // quiz window
        GameObject tmpQuizWindow = Window("QuizWindow");
        Set(quiz, "m_QuestionText", Text("Question", tmpQuizWindow.transform));
        Transform tmpAnswers = Make("Answers", tmpQuizWindow.transform).transform;
        var tmpAnswerButtons = new Button[4];
        var tmpAnswerTexts = new TextMeshProUGUI[4];
        for (int i = 0; i < 4; i++)
        {
            int tmpAnswer = i;
            tmpAnswerButtons[i] = MakeButton("Answer" + i, tmpAnswers, () => quiz.OnAnswerClicked(tmpAnswer));
            tmpAnswerTexts[i] = Text("Text", tmpAnswerButtons[i].transform);
        }
        Set(quiz, "m_AnswerButtons", tmpAnswerButtons);
        Set(quiz, "m_AnswerTexts", tmpAnswerTexts);
        // Made after Answers but before NextQuestion and Back, so while active it covers only the
        // answer buttons.
        GameObject tmpQuizBlocker = Panel("Blocker", tmpQuizWindow.transform).gameObject;
        tmpQuizBlocker.SetActive(false);
        Set(quiz, "m_Blocker", tmpQuizBlocker);
        Set(quiz, "m_NextQuestionButton", MakeButton("NextQuestion", tmpQuizWindow.transform, quiz.ShowNextQuestion));
        Set(quiz, "m_StartQuizButton", tmpQuizButton);
        Back(tmpQuizWindow, game);

        // inventory window
        GameObject tmpInventory = Window("InventoryWindow");
        var storage = tmpInventory.AddComponent<Storage>();
        var tmpScroll = Add<ScrollRect>("Scroll", tmpInventory.transform);
        Set(storage, "m_ContentParent", Make("Content", tmpScroll.transform));
        Set(storage, "m_ScrollRect", tmpScroll);
        Back(tmpInventory, game);

        // menu window
        GameObject tmpMenu = Window("MenuWindow");
        MakeButton("MainMenu", tmpMenu.transform, game.GoToMainMenu);
        MakeButton("Quit", tmpMenu.transform, game.CloseGame);
        Back(tmpMenu, game);
        // This order sets the OpenWindow index: 0 Main, 1 market, 2 field, 3 quiz, 4 inventory, 5
        // menu.
        game.Windows = new[] { main, tmpMarket, tmpFieldWindow, tmpQuizWindow, tmpInventory, tmpMenu };

        // recycling screen
        tmpRecyclingScreen = Panel("RecyclingScreen", Canvas).gameObject;
        tmpRecyclingScreen.AddComponent<Animation>();
        Recycling = tmpRecyclingScreen.AddComponent<Recycling>();
        Recycling.GraphicRaycaster = tmpRaycaster;
        Recycling.Canvas = tmpCanvas;
        Recycling.TrashParent = Make("TrashParent", tmpRecyclingScreen.transform).transform;
        string[] tmpBins = { "Bio", "Papier", "Plastik", "Glas", "Rest" };
        for (int i = 0; i < tmpBins.Length; i++)
        {
            Image tmpBin = Add<Image>(tmpBins[i], tmpRecyclingScreen.transform);
            // Host.Drag finds a bin by this tag together with its name.
            tmpBin.gameObject.tag = "Can";
            tmpBin.gameObject.AddComponent<Animation>();
            // Bins sit in a row at y 300, x from -400 (Bio) to 400 (Rest) in steps of 200. The
            // screen and Canvas stay at the origin, so Papier's position, which Host.Drag uses as
            // the pointer, is (-200, 300).
            tmpBin.transform.localPosition = new Vector3(-400 + 200 * i, 300, 0);
            ((RectTransform)tmpBin.transform).sizeDelta = new Vector2(150, 150);
            if (tmpBins[i] == "Papier")
            {
                // product 1's waste goes here
                Set(Recycling, "m_TrashTarget", tmpBin.gameObject);
            }
        }
        GameObject tmpMarker = Add<Image>("Marker", tmpRecyclingScreen.transform).gameObject;
        tmpMarker.SetActive(false);
        Set(Recycling, "m_TrashMarker", tmpMarker);
        Recycling.ButtonClose = MakeButton("RecyclingClose", tmpRecyclingScreen.transform, () =>
        {
            // In Unity the end of the close clip hides the screen.
            game.CloseWindow(tmpRecyclingScreen);
            tmpRecyclingScreen.SetActive(false);
        }).gameObject;
        // Made after the bins, the trash parent and the close button, so while shown only
        // SummaryOk can be clicked on this screen.
        GameObject tmpSummaryWindow = Panel("Summary", tmpRecyclingScreen.transform).gameObject;
        Recycling.SummaryWindow = tmpSummaryWindow.AddComponent<Summary>();
        Set(Recycling.SummaryWindow, "m_CounterCorrect", Text("CorrectCounter", tmpSummaryWindow.transform));
        Set(Recycling.SummaryWindow, "m_CounterFalse", Text("FalseCounter", tmpSummaryWindow.transform));
        Recycling.SummaryWindow.CorrectTrashParent = Make("CorrectTrash", tmpSummaryWindow.transform).transform;
        Recycling.SummaryWindow.FalseTrashParent = Make("FalseTrash", tmpSummaryWindow.transform).transform;
        MakeButton("SummaryOk", tmpSummaryWindow.transform, () =>
        {
            tmpSummaryWindow.SetActive(false);
            tmpRecyclingScreen.SetActive(false);
        });
        // The summary is also hidden on its own, so reopening the screen does not bring back the
        // last summary.
        tmpSummaryWindow.SetActive(false);
        tmpRecyclingScreen.SetActive(false);

        // quest panel
        quest.QuestTextParent = Panel("QuestPanel", Canvas).gameObject;
        Set(quest, "m_QuestText", Text("QuestText", quest.QuestTextParent.transform));
        MakeButton("QuestOk", quest.QuestTextParent.transform, () => quest.QuestTextParent.SetActive(false));
        Set(quest, "m_NextDayButton", tmpNextDayButton);
        Set(quest, "m_StartQuizButton", tmpQuizButton);
        quest.QuestTextParent.SetActive(false);

        // Has no image, so it never covers anything.
        game.NextDayAnimation = Add<Animation>("NextDayFade", Canvas);

        // title screen
        GameObject tmpTitle = Panel("Title", Canvas).gameObject;
        MakeButton("NewGame", tmpTitle.transform, () =>
        {
            tmpTitle.SetActive(false);
            game.SetGameStarted();
            game.OpenWindow(0);
        });
        game.ContinueButton = MakeButton("Continue", tmpTitle.transform, () =>
        {
            tmpTitle.SetActive(false);
            // Unlike NewGame, this loads the save before SetGameStarted; both open Main last.
            game.LoadGame();
            game.SetGameStarted();
            game.OpenWindow(0);
        });

        // prefabs
        Transform tmpPrefabs = Make("Prefabs", Canvas).transform;
        // The inactive parent keeps the templates' scripts asleep and keeps Host from printing or
        // clicking them. A clone copies only its template's own active flag, which stays true.
        tmpPrefabs.gameObject.SetActive(false);
        game.AddValuePrefab = FlyingText("AddValue", tmpPrefabs);
        game.ShowFlyingTextPrefab = FlyingText("FlyingText", tmpPrefabs);
        // Both fields hold the same template object.
        field.FlyingNumberPrefab = game.ShowFlyingTextPrefab;
        Image tmpTrash = Add<Image>("Trash", tmpPrefabs);
        tmpTrash.gameObject.tag = "Trash";
        ((RectTransform)tmpTrash.transform).sizeDelta = new Vector2(1, 1);
        Set(Recycling, "m_TrashPrefab", tmpTrash.gameObject);
        Recycling.SummaryWindow.TrashPrefab = Add<Image>("SummaryTrash", tmpPrefabs).gameObject;
        var tmpEntry = Add<ResourceData>("Entry", tmpPrefabs);
        tmpEntry.gameObject.AddComponent<Image>();
        // When its fields are serialized, Instantiate points a clone's references to the clone's
        // own Button, icon and texts. Host.Click finds inventory entries by the Name text.
        tmpEntry.Button = tmpEntry.gameObject.AddComponent<Button>();
        tmpEntry.ResourceIcon = Add<Image>("Icon", tmpEntry.transform);
        tmpEntry.ResourceText = Text("Name", tmpEntry.transform);
        tmpEntry.AmountText = Text("Amount", tmpEntry.transform);
        Set(storage, "m_ResourcePrefab", tmpEntry.gameObject);

        // Sync now wakes every script depth-first in child order; Start waits for the next
        // PlayerLoop.Step.
        tmpRoot.SetActive(true);
    }

    /// <summary>
    /// A new GameObject starts as an active root; SetParent moves it and syncs it with its parent's
    /// activity.
    /// </summary>
    private static GameObject Make(string name, Transform parent)
    {
        var tmpObject = new GameObject(name);
        tmpObject.transform.SetParent(parent);
        return tmpObject;
    }

    /// <summary>
    /// The object is parented before the component is added, so under the inactive root the
    /// component stays asleep.
    /// </summary>
    private static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    private static TextMeshProUGUI Text(string name, Transform parent)
    {
        return Add<TextMeshProUGUI>(name, parent);
    }

    /// <summary>
    /// A full-screen image that takes the clicks of what lies under it.
    /// </summary>
    private static Image Panel(string name, Transform parent)
    {
        Image tmpImage = Add<Image>(name, parent);
        ((RectTransform)tmpImage.transform).sizeDelta = s_ScreenSize;
        return tmpImage;
    }

    /// <summary>
    /// This image keeps a zero size, so a button never counts as covering another.
    /// </summary>
    private static Button MakeButton(string name, Transform parent, Action onClick)
    {
        GameObject tmpObject = Make(name, parent);
        tmpObject.AddComponent<Image>();
        var tmpButton = tmpObject.AddComponent<Button>();
        tmpButton.onClick.AddListener(onClick);
        return tmpButton;
    }

    /// <summary>
    /// Windows 1 to 5 start hidden.
    /// </summary>
    private static GameObject Window(string name)
    {
        GameObject tmpWindow = Make(name, Canvas);
        tmpWindow.AddComponent<Animation>();
        tmpWindow.SetActive(name == "Main");
        return tmpWindow;
    }

    /// <summary>
    /// Every Back button returns to window 0, Main.
    /// </summary>
    private static void Back(GameObject window, GameManager game)
    {
        MakeButton("Back", window.transform, () => game.OpenWindow(0));
    }

    private static GameObject FlyingText(string name, Transform parent)
    {
        GameObject tmpObject = Make(name, parent);
        tmpObject.AddComponent<TextMeshProUGUI>();
        tmpObject.AddComponent<Animation>();
        return tmpObject;
    }

    /// <summary>
    /// Sets a serialized field, as Unity does from the scene.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
