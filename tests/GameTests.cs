/*
 * Drives the game end to end through a text host: tests send click, key and drag commands, read
 * the scene lines the host prints, and check the static managers behind GameManager.Instance,
 * FieldManager, QuestManager and Quiz. Each test instance sets a new temporary save folder and
 * starts the host, and Dispose deletes that folder, so no save carries from one test to the next.
 * Run slices the shared output so each assertion sees only what its own commands printed. The
 * helpers EndFirstDay and PlayQuiz bring the game to the states that later tests build on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The stand-in engine is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example host on its own save folder and clicks through the game's scene.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Collects everything the host prints during the test and is never cleared, so Run has to cut
    /// out the part its own commands added.
    /// </summary>
    private readonly StringWriter m_Output = new StringWriter();
    private readonly Host m_Host;

    public GameTests()
    {
        // The data path is set before the host starts, so the save file lands in an empty folder
        // that belongs to this test.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        m_Host = new Host(m_Output);
        m_Host.Start();
    }

    public void Dispose()
    {
        // The recursive delete removes the save file and anything else the test wrote.
        Directory.Delete(Application.persistentDataPath, true);
    }

    private static GameManager Game => GameManager.Instance;

    /// <summary>
    /// The file that menu actions write and that Start reads when it decides whether Continue is
    /// unlocked.
    /// </summary>
    private static string SavePath => Path.Combine(Application.persistentDataPath, "save.dat");

    /// <summary>
    /// Runs the commands and returns what they printed.
    /// </summary>
    private string Run(params string[] commands)
    {
        // The builder length before the commands marks where their output begins; with 120
        // characters already printed, the result is the text from index 120 on.
        int tmpStart = m_Output.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            m_Host.Run(command);
        }
        return m_Output.ToString().Substring(tmpStart);
    }

    /// <summary>
    /// Starts a game, eats Haferflocken for quest 0 and ends the first day.
    /// </summary>
    private void EndFirstDay()
    {
        // Buy0 costs 1.5 and gives Haferflocken; eating it completes quest 0, which unlocks
        // NextDay.
        Run("click NewGame", "click QuestOk", "click Market", "click Buy0", "click Back");
        Run("click Inventory", "click Haferflocken", "click Back", "click NextDay", "click QuestOk");
    }

    /// <summary>
    /// Plays a quiz, answering the first question right and the others wrong; returns the last screen.
    /// </summary>
    private string PlayQuiz()
    {
        string tmpScreen = Run("click Quiz");
        for (int i = 0; i < 5; i++)
        {
            // The screen text holds every question printed so far, so the last match is the
            // current one; its text finds the config entry that holds the CORRECT index.
            string tmpText = Regex.Matches(tmpScreen, "QuizWindow/Question: (.*)").Last().Groups[1].Value;
            DataQuestion tmpQuestion = ConfigManager.GetQuestions().Find(obj => obj.QUESTION == tmpText);
            // A wrong answer takes the next index around the four buttons, so a CORRECT of 3 gives
            // Answer0.
            int tmpAnswer = i == 0 ? tmpQuestion.CORRECT : (tmpQuestion.CORRECT + 1) % 4;
            string tmpMarks = Run("click Answer" + tmpAnswer);
            // After a click the right answer always gets its mark colour, and a picked wrong
            // answer gets the other colour.
            Assert.Contains("Answer" + tmpQuestion.CORRECT + ": #BFFFD2FF", tmpMarks);
            Assert.True(i == 0 || tmpMarks.Contains("Answer" + tmpAnswer + ": #FFA2DFFF"));
            tmpScreen = Run("click NextQuestion");
        }
        return tmpScreen;
    }

    [Fact]
    public void NewGameStartsWithTheDailyCashElevenDaysAndTheFirstQuest()
    {
        // The constructor's Start has already printed the title screen, and with no save yet
        // Continue is locked.
        Assert.Contains("Title/Continue: locked", m_Output.ToString());
        Run("click NewGame");
        Assert.Equal(14f, Game.Money);
        Assert.Equal(new[] { 50f, 50f, 50f, 50f }, Game.Values);
        Assert.Contains("Main/Days: Noch 11 Tage", m_Output.ToString());
        Assert.Contains("QuestPanel/QuestText: Kaufe im Markt", m_Output.ToString());
    }

    [Fact]
    public void ProductionButtonsOpenTheirWindowAndEscapeTogglesTheMenu()
    {
        // Escape does nothing while the quest text shows.
        Run("click NewGame", "key Escape");
        // Window 5 is the menu that Escape would open.
        Assert.False(Game.Windows[5].activeSelf);
        Run("click QuestOk", "click Field");
        Assert.True(Game.Windows[2].activeSelf);
        // While a production window is open the production buttons are off, so the host refuses
        // the Market click.
        Assert.All(Game.ProductionButtons, obj => Assert.False(obj.interactable));
        Assert.Contains("cannot click Market", Run("click Market"));
        // The first Escape closes window 2, the second opens menu 5, and the third closes it and
        // turns the buttons back on.
        Run("key Escape");
        Assert.False(Game.Windows[2].activeSelf);
        Run("key Escape");
        Assert.True(Game.Windows[5].activeSelf);
        Run("key Escape");
        Assert.False(Game.Windows[5].activeSelf);
        Assert.All(Game.ProductionButtons, obj => Assert.True(obj.interactable));
    }

    [Fact]
    public void MarketListsATabShowsInformationAndBuysWithinTheMoney()
    {
        Run("click NewGame", "click QuestOk");
        string tmpTab = Run("click Market", "click Tab4");
        Assert.Contains("Slot3/Name: Wurst", tmpTab);
        Assert.Contains("Slot3/PriceBox/Price: 3.00 €", tmpTab);
        string tmpInfo = Run("click Info3");
        Assert.Contains("Info/Header: Wurst", tmpInfo);
        Assert.Contains("Info/Origin: Deutschland | Konventionell", tmpInfo);
        Assert.Contains("Info/Text: Wurst vom Metzger im Ort.", tmpInfo);
        Assert.Contains("Info/Flag: Flags/Deutschland", tmpInfo);
        Run("click InfoClose");
        // Values near the limits show the clamping: Wurst takes index 1 from 99.5 to 100, index 2
        // from 0.5 to 0 and index 3 from 50 to 51, and the 3.00 price takes money from 14 to 11.
        Game.Values[1] = 99.5f;
        Game.Values[2] = 0.5f;
        Run("click Buy3");
        Assert.Equal(11f, Game.Money);
        Assert.Equal(new[] { 50f, 100f, 0f, 51f }, Game.Values);
        // With 11 left only three more units fit at 3 each, so the fourth click buys nothing: 11 -
        // 9 = 2 money and 1 + 3 = 4 units.
        Run("click Buy3", "click Buy3", "click Buy3", "click Buy3");
        Assert.Equal(2f, Game.Money);
        Assert.Equal(4, Game.StoredProducts[20]);
        // A comma locale reads the config's decimal points the same; the cleared list is parsed again.
        CultureInfo tmpCulture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // Clearing the cached list and starting again makes the host parse the products under
            // de-DE, and Buy0 still costs 1.5, which leaves 12.5 of 14.
            ConfigManager.GetProducts().Clear();
            m_Host.Start();
            Run("click NewGame", "click QuestOk", "click Market", "click Buy0");
            Assert.Equal(12.5f, Game.Money);
        }
        finally
        {
            // The culture is restored even when an assertion fails, so later tests parse under the
            // original culture.
            CultureInfo.CurrentCulture = tmpCulture;
        }
    }

    [Fact]
    public void EatingGivesTheHealthBonusTurnsUnitsIntoWasteAndStopsAtSixMeals()
    {
        Run("click NewGame", "click QuestOk", "click Market", "click Buy0", "click Buy0", "click Buy1", "click Buy2", "click Buy2", "click Buy3");
        Run("click Tab2", "click Buy2", "click Back", "click Inventory");
        var tmpGains = new List<float>();
        foreach (string product in new[] { "Haferflocken", "Reis", "Nudeln", "Haferflocken", "Brot", "Karotten" })
        {
            float tmpHealth = Game.Values[0];
            Run("click " + product);
            tmpGains.Add(Game.Values[0] - tmpHealth);
        }
        // This is the health gained per meal, in eating order.
        Assert.Equal(new[] { 1f, 2f, 3f, 1f, 1f, 2f }, tmpGains);
        // Each eaten unit leaves one empty, so the two Haferflocken give two at index 1.
        Assert.Equal(2, Game.StoredEmptyProducts[1]);
        // Both Haferflocken are eaten, so that button is off. A seventh meal is refused with a
        // message and keeps its Nudeln unit, and health stays at 50 + 10 = 60.
        Assert.Contains("cannot click Haferflocken", Run("click Haferflocken"));
        Assert.Contains("Du kannst nicht mehr essen!", Run("click Nudeln"));
        Assert.Equal(1, Game.StoredProducts[3]);
        Assert.Equal(60f, Game.Values[0]);
    }

    [Fact]
    public void NextDayCountsDownAddsGarbageGrowsFieldsThenTakesHealthAndPaysCash()
    {
        Run("click NewGame", "click QuestOk", "click Market", "click Buy0", "click Buy0", "click Back");
        Run("click Inventory", "click Haferflocken", "click Back", "click Field", "click Field2", "click Plant1", "click Back");
        string tmpDay = Run("click NextDay");
        // The day counter is printed before the new money.
        Assert.True(tmpDay.IndexOf("Main/Days: Noch 10 Tage") < tmpDay.IndexOf("Main/Money: 21.00"));
        // The garbage a day adds is stored under keys above 20, and its amount varies between 1
        // and 2 units.
        Assert.InRange(Game.StoredEmptyProducts.Where(obj => obj.Key > 20).Sum(obj => obj.Value), 1, 2);
        // The second entry counts the days since planting on field 2, so NextDay takes it from 0
        // to 1.
        Assert.Equal(new[] { 13, 1 }, FieldManager.Instance.Productions[2]);
        // Health 50 + 1 from the meal gives 51, and the day takes 8, leaving 43; money 14 - 2 ×
        // 1.5 = 11 rises to 21.
        Assert.Equal(43f, Game.Values[0]);
        Assert.Equal(21f, Game.Money);
    }

    [Fact]
    public void FieldsTakeASeedGrowAndGiveThreeAndTheChickenTakesKitchenWaste()
    {
        Run("click NewGame", "click QuestOk", "click Market", "click Tab2", "click Buy0", "click Back", "click Field", "click Field0");
        Transform tmpFieldWindow = Game.Windows[2].transform;
        // The field's product picker is the child named Products0, and its Animation records the
        // last clip it played.
        Animation tmpPicker = Enumerable.Range(0, tmpFieldWindow.childCount).Select(tmpFieldWindow.GetChild)
            .First(obj => obj.name == "Products0").GetComponent<Animation>();
        // Plant10 needs Tomaten the player lacks, so the picker stays faded in; Plant9 uses the
        // one bought unit and fades the picker out.
        Assert.Contains("Nicht genug Tomaten", Run("click Plant10"));
        Assert.Equal("FadeInProducts", tmpPicker.lastPlayed);
        Run("click Plant9");
        Assert.Equal("FadeOutProducts", tmpPicker.lastPlayed);
        Assert.Equal(new[] { 9, 0 }, FieldManager.Instance.Productions[0]);
        Assert.Equal(0, Game.StoredProducts[9]);
        // A newly planted field prints three days left.
        Assert.Contains("Noch 3 Tage", Run("click Field0"));
        // as four day changes do; a ripe field stays at 3
        for (int i = 0; i < 4; i++)
        {
            FieldManager.Instance.CountUpProductions();
        }
        string tmpHarvest = Run("click Field0");
        // A ripe field gives three units and raises index 2 from 50 to 53.
        Assert.Contains("+ 3 Kartoffeln", tmpHarvest);
        Assert.Equal(3, Game.StoredProducts[9]);
        Assert.Equal(53f, Game.Values[2]);
        // The chicken needs kitchen waste. Eating Bananen leaves one unit at index 7, and
        // PlantWaste uses it up and sets field 2's day count back to 0.
        Assert.Contains("Nicht genug Küchenabfälle", Run("click PlantWaste"));
        Run("click Back", "click Market", "click Tab1", "click Buy2", "click Back", "click Inventory", "click Bananen", "click Back");
        Run("click Field", "click Field2", "click PlantWaste");
        Assert.Equal(new[] { 13, 0 }, FieldManager.Instance.Productions[2]);
        Assert.Equal(0, Game.StoredEmptyProducts[7]);
    }

    [Fact]
    public void RecyclingShowsEachWasteUnitAndScoresRightAndWrongBins()
    {
        Run("click NewGame", "click QuestOk", "click Market", "click Buy0", "click Buy0", "click Tab1", "click Buy2", "click Back");
        Run("click Inventory", "click Haferflocken", "click Haferflocken", "click Bananen", "click Back", "click Recycling");
        // The two Haferflocken and one Bananen leave three waste items on the tray.
        Assert.Equal(3, Scene.Recycling.TrashParent.childCount);
        // Each drag names a waste index and a bin; over the three drops, two count as right and
        // one as wrong.
        Assert.DoesNotContain("Marker", Run("drag 1 Papier", "drag 1 Bio"));
        Assert.Equal(0, Game.StoredEmptyProducts[1]);
        Game.Values[0] = 95;
        Game.Values[2] = 1;
        // Dropping the last item ends the round and prints the summary.
        string tmpEnd = Run("drag 7 Bio");
        Assert.Contains("Summary/CorrectCounter: 2", tmpEnd);
        Assert.Contains("Summary/FalseCounter: 1", tmpEnd);
        // one wrong drop costs 2 environment, clamped at 0; health gets -2 + 2 * 3
        Assert.Equal(99f, Game.Values[0]);
        Assert.Equal(0f, Game.Values[2]);
        Assert.Equal(2, Game.CorrectRecycled);
        Assert.Equal(1, Game.UncorrectRecycled);
        Run("click SummaryOk");
        // SummaryOk closes the recycling screen.
        Assert.False(Scene.Recycling.gameObject.activeSelf);
    }

    [Fact]
    public void QuizAsksFiveQuestionsAndPaysForTheRightAnswers()
    {
        EndFirstDay();
        float tmpMoney = Game.Money;
        string tmpEnd = PlayQuiz();
        // Only the first answer is right, and it pays 1.
        Assert.Equal(tmpMoney + 1, Game.Money);
        // Five questions remain in the pool after the round.
        Assert.Equal(5, Quiz.Instance.Questions.Count);
        Assert.Equal(0, Game.m_CurrentWindow);
        Assert.Contains("Main/Quiz: hidden", tmpEnd);
        // Fewer than five questions left make no quiz the next day.
        Quiz.Instance.Questions.RemoveAt(0);
        Assert.DoesNotContain("Main/Quiz", Run("click NextDay"));
    }

    [Fact]
    public void MainMenuSavesAndContinueRestoresTheGameWithTheDaysMeals()
    {
        EndFirstDay();
        PlayQuiz();
        Run("click Market", "click Buy0", "click Buy1", "click Buy2", "click Back", "click Field", "click Field2", "click Plant1", "click Back");
        Run("click Inventory", "click Reis", "click Back");
        // Serializes everything the save should hold, so the states before and after can be
        // compared by value.
        Func<string> tmpState = () => JsonConvert.SerializeObject(new object[]
        {
            Game.Money, Game.Values, Game.StoredProducts, Game.StoredEmptyProducts, FieldManager.Instance.Productions,
            Game.LeftDaysText.text, QuestManager.Instance.ActualQuestState, Quiz.Instance.Questions.Count,
            Quiz.Instance.CorrectAnswers, Quiz.Instance.IncorrectAnswers
        });
        string tmpSaved = tmpState();
        // Going to the main menu writes the save and resets the running game, which shows as money
        // back at the new-game 14.
        Run("click Menu", "click MainMenu");
        Assert.True(File.Exists(SavePath));
        Assert.Equal(14f, Game.Money);
        Run("click Continue", "click QuestOk");
        Assert.Equal(tmpSaved, tmpState());
        // Nudeln is the second new product of the day, as without the save.
        float tmpHealth = Game.Values[0];
        Run("click Inventory", "click Nudeln");
        Assert.Equal(tmpHealth + 2, Game.Values[0]);
    }

    [Fact]
    public void QuitSavesAndQuitsWhileAnyOtherQuitIsRefused()
    {
        Run("click NewGame", "click QuestOk");
        // A quit request from outside the menu is ignored and the game keeps playing.
        Application.Quit();
        Assert.True(Application.isPlaying);
        Run("click Menu", "click Quit");
        Assert.False(Application.isPlaying);
        Assert.True(File.Exists(SavePath));
    }

    [Fact]
    public void QuestsLockTheNextDayOpenOneADayThenDaysAreSkipped()
    {
        Run("click NewGame", "click QuestOk");
        // NextDay stays locked until the day's quest is done.
        Assert.Contains("cannot click NextDay", Run("click NextDay"));
        Run("click Market", "click Buy0", "click Back", "click Inventory", "click Haferflocken", "click Back", "click NextDay", "click QuestOk");
        // The second quest is active, and playing the quiz completes it.
        Assert.True(QuestManager.Instance.ActiveQuest[1]);
        Assert.Contains("cannot click NextDay", Run("click NextDay"));
        PlayQuiz();
        Run("click NextDay", "click QuestOk");
        // The marker shows on the recycling screen until the first drag.
        Assert.Contains("RecyclingScreen/Marker: shown", Run("click Recycling"));
        Assert.Contains("RecyclingScreen/Marker: hidden", Run("drag 1 Papier"));
        // Every remaining item goes to Rest until the tray is empty, which ends the round.
        while (Scene.Recycling.TrashParent.childCount > 0)
        {
            Run("drag " + Scene.Recycling.TrashParent.GetChild(0).name + " Rest");
        }
        Run("click SummaryOk", "click NextDay", "click QuestOk");
        Assert.True(QuestManager.Instance.ActiveQuest[3]);
        // After the last quest, the next day opens no quest panel and no quest stays active.
        Assert.DoesNotContain("QuestPanel: shown", Run("click NextDay"));
        Assert.DoesNotContain(true, QuestManager.Instance.ActiveQuest);
        // From 7 days left, six clicks reach 1 and count six skipped days; the seventh click
        // reaches 0 and leaves money and values unchanged.
        for (int i = 0; i < 6; i++)
        {
            Run("click NextDay");
        }
        Assert.Equal(6, QuestManager.Instance.SkippedDays);
        string tmpValues = JsonConvert.SerializeObject(new object[] { Game.Money, Game.Values });
        Assert.Contains("Main/Days: Noch 0 Tage", Run("click NextDay"));
        Assert.Equal(7, QuestManager.Instance.SkippedDays);
        Assert.Equal(tmpValues, JsonConvert.SerializeObject(new object[] { Game.Money, Game.Values }));
    }

    [Fact]
    public void AWindowChangeWaitsHalfASecond()
    {
        Run("click NewGame", "click QuestOk");
        // Two windows are opened without the half-second wait between them; the first Back leaves
        // window 1 current and the second reaches the main window 0.
        Game.OpenWindow(1);
        Game.OpenWindow(2);
        Run("click Back");
        Assert.Equal(1, Game.m_CurrentWindow);
        Run("click Back");
        Assert.Equal(0, Game.m_CurrentWindow);
    }

    [Fact]
    public void AnUnreadableSaveLeavesContinueLocked()
    {
        // Text that cannot be read as a save.
        File.WriteAllText(SavePath, "{ no save");
        // Starting again reads the broken file, and Continue stays off.
        m_Host.Start();
        Assert.False(Game.ContinueButton.interactable);
    }

    [Fact]
    public void TrashDroppedBesideTheBinsStaysAndKeepsItsWaste()
    {
        Run("click NewGame", "click QuestOk", "click Market", "click Buy0", "click Back", "click Inventory", "click Haferflocken", "click Back", "click Recycling");
        Transform tmpItem = Scene.Recycling.TrashParent.GetChild(0);
        // Pressing on the item picks it up, and releasing at (0, -400) is away from every bin.
        Scene.Recycling.OnPointerDown(new PointerEventData { position = tmpItem.position });
        Scene.Recycling.OnPointerUp(new PointerEventData { position = new Vector2(0, -400) });
        Assert.Equal(1, Scene.Recycling.TrashParent.childCount);
        // The item takes raycasts again, and nothing is removed or counted.
        Assert.True(tmpItem.GetComponent<Image>().raycastTarget);
        Assert.Equal(1, Game.StoredEmptyProducts[1]);
        Assert.Equal(0, Scene.Recycling.CounterCorrect + Scene.Recycling.CounterFalse);
    }
}
