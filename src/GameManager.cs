/*
 * Holds the running game state: money, four stats, stock and garbage counts per product id, and
 * day and meal counters. Start builds and loads the ConfigManager, and StartGame then reads the
 * start and maximum values from its globals and resets FieldManager, QuestManager and Quiz.
 * Buying, eating, harvesting and ending a day change Values, clamping them to 0 through
 * m_MaxValues except in the daily decay. Each change spawns a short popup and ends in RefreshUi,
 * which redraws sliders, icons and money. SaveGameData and LoadGame copy this state to and from
 * SaveManager, and OpenWindow switches panels with a half-second lockout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Is a Singleton for all the GameStates and -Datas
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    
    public float Money;
    /// <summary>
    /// Four stats in the order health, economy, environment, community, as filled by StartGame;
    /// indices match m_MaxValues, ValueSlider and ValueIcons.
    /// </summary>
    public float[] Values;
    public Slider[] ValueSlider;
    public Image[] ValueIcons;
    public TextMeshProUGUI MoneyText;

    /// <summary>
    /// Dictionary for products
    /// int product id, amount
    /// </summary>
    public Dictionary<int, int> StoredProducts;
    /// <summary>
    /// Dictionary for Garbage
    /// int product id, amount
    /// </summary>
    public Dictionary<int, int> StoredEmptyProducts;

    public GameObject[] Windows;
    public GameObject Blocker;
    public Button[] ProductionButtons;
    public TextMeshProUGUI LeftDaysText;
    public Button ContinueButton;
    public GameObject AddValuePrefab;
    public GameObject ShowFlyingTextPrefab;
    public Animation NextDayAnimation;
    
    /// <summary>
    /// game started with file info
    /// </summary>
    [SerializeField]
    public bool GameStarted;

    /// <summary>
    /// Stored in SaveData with the rest of the state; MoneySpent grows by each purchase price.
    /// </summary>
    public int CorrectRecycled;
    public int UncorrectRecycled;
    public float MoneySpent;
    
    /// <summary>
    /// Cash added at each new day, read from the dailyCash global. It is not part of SaveData, so a
    /// loaded game keeps the value StartGame set.
    /// </summary>
    private float m_DailyCash;
    public float[] m_MaxValues;
    private List<int> m_LastEatenProducts;

    /// <summary>
    /// Window index (0=main, 1=market, 2=field, 3=quiz, 4=inventory, 5=menu)
    /// </summary>
    public int m_CurrentWindow;
    
    /// <summary>
    /// wait small delay before open window
    /// </summary>
    private bool m_WaitForOpen;
    
    /// <summary>
    /// counts the countDown Days for text
    /// </summary>
    private int DayCounter;

    /// <summary>
    /// eat count to prevent eating more than 6 times per day
    /// </summary>
    private int DailyEatCounter;

    /// <summary>
    /// Per-day decrease for each value in Values order: only health drops, by 8.
    /// </summary>
    private int[] m_DailyValueDeceleration = new int[] { 8, 0, 0, 0 };
    /// <summary>
    /// Health gained by the next meal; EatResource raises it up to 3 for new products, and NextDay
    /// resets it to 1.
    /// </summary>
    private int m_EatHealthBonus = 1;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        // Escape toggles between the main window and the menu, but only once the game has started
        // and no quest text is showing.
        if (Input.GetKeyDown(KeyCode.Escape) && GameStarted)
        {
            if (!QuestManager.Instance.QuestTextParent.activeInHierarchy)
            {
                if (m_CurrentWindow == 0)
                {
                    OpenWindow(5);
                }
                else
                {
                    OpenWindow(0);
                }
            }
        }
    }

    /// <summary>
    /// Start the game and restart
    /// </summary>
    private void StartGame()
    {
        // GetGlobal returns null for a name missing from the globals sheet, so every name read
        // here must exist there. A new game starts with one day's cash plus 4.
        m_DailyCash = ConfigManager.GetGlobal("dailyCash").VALUE;
        Money = m_DailyCash + 4;
        DayCounter = 0;
        DailyEatCounter = 0;
        // Eleven days are counted down, e.g. day 3 shows 11 - 3 = 8.
        LeftDaysText.text = "Noch <br>" + (11 - DayCounter) + " Tage";
        Values = new float[4];
        Values[0] = ConfigManager.GetGlobal("s_Health").VALUE;
        Values[1] = ConfigManager.GetGlobal("s_Economy").VALUE;
        Values[2] = ConfigManager.GetGlobal("s_Environment").VALUE;
        Values[3] = ConfigManager.GetGlobal("s_Community").VALUE;
        m_MaxValues = new float[4];
        m_MaxValues[0] = ConfigManager.GetGlobal("max_Health").VALUE;
        m_MaxValues[1] = ConfigManager.GetGlobal("max_Economy").VALUE;
        m_MaxValues[2] = ConfigManager.GetGlobal("max_Environment").VALUE;
        m_MaxValues[3] = ConfigManager.GetGlobal("max_Community").VALUE;
        // Fresh dictionaries on every start, so a restart drops all stock and garbage.
        StoredProducts = new Dictionary<int, int>();
        StoredEmptyProducts = new Dictionary<int, int>();
        m_LastEatenProducts = new List<int>();
        QuestManager.Instance.LoadQuests(0);
        FieldManager.Instance.LoadFields();
        Quiz.Instance.Questions = ConfigManager.GetQuestions();
        RefreshUi();
        OpenWindow(0);
    }

    /// <summary>
    /// Starts next Day when button is pressed
    /// </summary>
    public void NextDay()
    {
        // Garbage is added and the eating limits reset before the day advances. The field count-up
        // runs now, while value decay and cash wait for the animation.
        AddGarbage();
        m_LastEatenProducts.Clear();
        m_EatHealthBonus = 1;
        DayCounter++;
        DailyEatCounter = 0;
        LeftDaysText.text = "Noch <br>" + (11 - DayCounter) + " Tage";
        FieldManager.Instance.CountUpProductions();
        StartCoroutine(NextDayBlending());
    }

    /// <summary>
    /// Show next day animation and change value
    /// </summary>
    /// <returns>yield wait 1.1 seconds</returns>
    IEnumerator NextDayBlending()
    {
        NextDayAnimation.Play();
        //wait for animation
        yield return new WaitForSeconds(1.1f);
        // From seven skipped days on, the day passes without value decay or daily cash.
        if (QuestManager.Instance.SkippedDays >= 7)
        {
            yield break;
        }
        for (int i = 0; i < Values.Length; i++)
        {
            // No clamping happens here: health at 20 becomes 12 with a "-8" popup, and values
            // whose decrease is 0 get no popup.
            Values[i] -= m_DailyValueDeceleration[i];
            if (m_DailyValueDeceleration[i] != 0)
            {
                StartCoroutine(StartAddAmount(ValueSlider[i].fillRect.transform, -m_DailyValueDeceleration[i]));
            }
        }
        Money += m_DailyCash;
        // The popup shows the cash cut to an int, e.g. 2.5 is added but appears as "+ 2"; AddMoney
        // shows its amount the same way.
        StartCoroutine(StartAddAmount(MoneyText.transform, (int)m_DailyCash));
        RefreshUi();
    }

    public void AddMoney(float amount)
    {
        Money += amount;
        StartCoroutine(StartAddAmount(MoneyText.transform, (int)amount));
        RefreshUi();
    }

    /// <summary>
    /// adds 1 or 2 garbage for next day
    /// </summary>
    public void AddGarbage()
    {
        // At least one product must carry the Garbage tab, since an empty list makes the index
        // below fail.
        List<DataProduct> tmpProducts = ConfigManager.GetProducts().FindAll(obj => obj.TABNAME == "Garbage");
        // Range with int bounds excludes the upper one, so this yields 1 or 2; each pick is random
        // and may repeat an id.
        int tmpGarbageAmount = UnityEngine.Random.Range(1, 3);
        for (int i = 0; i < tmpGarbageAmount; i++)
        {
            int tmpId = tmpProducts[Random.Range(0, tmpProducts.Count)].ID;
            if (StoredEmptyProducts.ContainsKey(tmpId))
            {
                StoredEmptyProducts[tmpId]++;
            }
            else
            {
                StoredEmptyProducts.Add(tmpId, 1);
            }
        }
    }

    /// <summary>
    /// Adds productId to array and increases it
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="amount"></param>
    public void AddResource(int productId, int amount)
    {
        if (StoredProducts.ContainsKey(productId))
        {
            StoredProducts[productId] += amount;
        }
        else
        {
            // A new product also gets a zero garbage entry, so every stored id has one, which
            // EatResource needs when it increments the empty count; Add throws if that id already
            // has a garbage entry.
            StoredEmptyProducts.Add(productId, 0);
            StoredProducts.Add(productId, amount);
        }
    }

    /// <summary>
    /// remove resource if it is not empty
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    public bool RemoveResource(int productId)
    {
        // Returns false and changes nothing when the id is unknown or its count is 0.
        if (StoredProducts.ContainsKey(productId))
        {
            if (StoredProducts[productId] > 0)
            {
                StoredProducts[productId]--;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// remove empty product if not empty
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    public bool RemoveGarbage(int productId)
    {
        // Same rule as RemoveResource, applied to garbage counts.
        if (StoredEmptyProducts.ContainsKey(productId))
        {
            if (StoredEmptyProducts[productId] > 0)
            {
                StoredEmptyProducts[productId]--;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// buy a resource and manage it within the store
    /// </summary>
    /// <param name="productId"></param>
    public void BuyResource(int productId)
    {
        DataProduct tmpProduct = ConfigManager.GetProducts().Find(obj => obj.ID == productId);
        // A purchase needs money left at or above 0, e.g. 3.00 with price 2.50 leaves 0.50; if it
        // is not affordable, nothing happens and no message is shown.
        if (Instance.Money - tmpProduct.PRICE >= 0)
        {
            Instance.Money -= tmpProduct.PRICE;
            if (tmpProduct.PRICE != 0)
            {
                StartCoroutine(StartAddAmount(MoneyText.transform, -tmpProduct.PRICE));
            }
            MoneySpent += tmpProduct.PRICE;
            if (StoredProducts.ContainsKey(tmpProduct.ID))
            {
                StoredProducts[tmpProduct.ID]++;
            }
            else
            {
                // As in AddResource, the first purchase also creates a zero garbage entry.
                StoredProducts.Add(tmpProduct.ID, 1);
                StoredEmptyProducts.Add(tmpProduct.ID, 0);
            }
            // Economy, environment and community change by the product's values, with a popup only
            // for non-zero changes; health is not touched here, so the clamp below skips index 0.
            Values[1] += tmpProduct.VALUE_ECONOMY;
            if (tmpProduct.VALUE_ECONOMY != 0)
            {
                StartCoroutine(StartAddAmount(ValueSlider[1].fillRect.transform, tmpProduct.VALUE_ECONOMY));
            }
            Values[2] += tmpProduct.VALUE_ENVIRONMENT;
            if (tmpProduct.VALUE_ENVIRONMENT != 0)
            {
                StartCoroutine(StartAddAmount(ValueSlider[2].fillRect.transform, tmpProduct.VALUE_ENVIRONMENT));
            }
            Values[3] += tmpProduct.VALUE_COMMUNITY;
            if (tmpProduct.VALUE_COMMUNITY != 0)
            {
                StartCoroutine(StartAddAmount(ValueSlider[3].fillRect.transform, tmpProduct.VALUE_COMMUNITY));
            }

            for (int i = 1; i < Values.Length; i++)
            {
                if (Values[i] < 0)
                {
                    Values[i] = 0;
                }
                else if (Values[i] > m_MaxValues[i])
                {
                    Values[i] = m_MaxValues[i];
                }
            }
            Instance.RefreshUi();
        }
    }

    /// <summary>
    /// Coroutine for AddAmount
    /// </summary>
    /// <param name="parent">Slider transform</param>
    /// <param name="value">added value</param>
    /// <returns>collect lifeTime</returns>
    public IEnumerator StartAddAmount(Transform parent, float value)
    {
        // Positive values get a "+ " prefix and negatives keep their own minus, e.g. -8 shows
        // "-8"; the popup is removed after one second.
        GameObject tmpObject = Instantiate(AddValuePrefab, parent);
        string tmpValueString = value.ToString();
        if(value > 0)
        {
            tmpValueString = "+ " + value;
        }
        tmpObject.GetComponent<TextMeshProUGUI>().text = tmpValueString;
        tmpObject.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);
        Destroy(tmpObject.gameObject);
    }

    /// <summary>
    /// Coroutine for showFlying Text
    /// </summary>
    /// <param name="text"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    IEnumerator ShowFlyingText(Transform parent, string text)
    {
        GameObject tmpObject = Instantiate(ShowFlyingTextPrefab, parent);
        tmpObject.GetComponent<TextMeshProUGUI>().text = text;
        tmpObject.GetComponent<Animation>().Play("FlyUp");
        yield return new WaitForSeconds(1f);
        Destroy(tmpObject.gameObject);
    }

    /// <summary>
    /// Eat a product and change the values
    /// </summary>
    /// <param name="id"></param>
    /// <param name="transform"></param>
    public void EatResource(int id, Transform transform)
    {
        // Nothing happens without at least one unit in stock; with stock, at most six meals are
        // allowed per day until NextDay resets the count.
        if (Instance.StoredProducts.ContainsKey(id) && Instance.StoredProducts[id] >= 1)
        {
            if(DailyEatCounter >= 6)
            {
                StartCoroutine(ShowFlyingText(transform, "Du kannst nicht mehr essen!"));
            }
            else
            {
                DataProduct tmpProduct = ConfigManager.GetProducts().Find(obj => obj.ID == id);
                // Variety bonus: a new product gives the current bonus and raises it by 1, up to
                // 3, while a repeat drops it back to 1. E.g. eating A, B, C, A, D gives +1, +2,
                // +3, +1, +1, and D leaves the bonus at 2.
                if (m_LastEatenProducts.Contains(tmpProduct.ID))
                {
                    m_EatHealthBonus = 1;
                }
                Values[0] += m_EatHealthBonus;
                if (m_EatHealthBonus != 0)
                {
                    StartCoroutine(StartAddAmount(ValueSlider[0].fillRect.transform, m_EatHealthBonus));
                }
                if (!m_LastEatenProducts.Contains(tmpProduct.ID))
                {
                    m_LastEatenProducts.Add(tmpProduct.ID);
                    if (m_EatHealthBonus < 3)
                    {
                        m_EatHealthBonus++;
                    }
                }
                if (Values[0] < 0)
                {
                    Values[0] = 0;
                }
                else if (Values[0] > m_MaxValues[0])
                {
                    Values[0] = m_MaxValues[0];
                }
                DailyEatCounter++;
                // One unit moves from stock to garbage; reading the garbage count assumes the id
                // has an entry, which AddResource and BuyResource create.
                Instance.StoredProducts[id] = Instance.StoredProducts[id] - 1;
                Instance.StoredEmptyProducts[id] = Instance.StoredEmptyProducts[id] + 1;
                RefreshUi();
                QuestManager.Instance.HandleButtonNextDay();
            }
        }
    }

    /// <summary>
    /// Add generic stats and checks for overflow
    /// </summary>
    /// <param name="index"></param>
    /// <param name="value"></param>
    public void AddValue(int index, int value)
    {
        // The popup shows the requested change, not the clamped one: adding 5 at the maximum still
        // shows "+ 5" while the value stays put.
        Values[index] += value;
        if (Values[index] < 0)
        {
            Values[index] = 0;
        }
        else if (Values[index] > m_MaxValues[index])
        {
            Values[index] = m_MaxValues[index];
        }
        if (value != 0)
        {
            StartCoroutine(StartAddAmount(ValueSlider[index].fillRect.transform, value));
        }
        RefreshUi();
    }

    /// <summary>
    /// refreshes all UI elements
    /// </summary>
    public void RefreshUi()
    {
        for (int i = 0; i < Values.Length; i++)
        {
            // Each slider shows value over maximum, e.g. 30 of 100 gives 0.3, which falls in the
            // second band; the bands split at 0.25, 0.5 and 0.75 and set colour and icon together.
            ValueSlider[i].value = Values[i] / m_MaxValues[i];
            if (ValueSlider[i].value <= 0.25f)
            {
                ValueSlider[i].fillRect.GetComponent<Image>().color = new Color(231 / 255f, 35 / 255f, 24 / 255f, 1);
                ValueIcons[i].sprite = Resources.Load<Sprite>("IconValues/icon_sehr_traurig");
            }
            else if (ValueSlider[i].value <= 0.5f)
            {
                ValueSlider[i].fillRect.GetComponent<Image>().color = new Color(245 / 255f, 148 / 255f, 30 / 255f, 1);
                ValueIcons[i].sprite = Resources.Load<Sprite>("IconValues/icon_traurig");
            }
            else if (ValueSlider[i].value <= 0.75f)
            {
                ValueSlider[i].fillRect.GetComponent<Image>().color = new Color(203 / 255f, 233 / 255f, 25 / 255f, 1);
                ValueIcons[i].sprite = Resources.Load<Sprite>("IconValues/icon_glücklich");
            }
            else
            {
                ValueSlider[i].fillRect.GetComponent<Image>().color = new Color(20 / 255f, 182 / 255f, 102 / 255f, 1);
                ValueIcons[i].sprite = Resources.Load<Sprite>("IconValues/icon_sehr_glücklich");
            }
        }
        // Money is shown with two decimal places.
        MoneyText.text = Money.ToString("F2");
    }

    /// <summary>
    /// Set gameStarted on, use after loading screen end
    /// </summary>
    public void SetGameStarted()
    {
        // Enables the Escape menu and the production buttons on the main window.
        GameStarted = true;
    }

    /// <summary>
    /// Unity awake simulation
    /// </summary>
    private void Start()
    {
        // ConfigManager is created with new, not added as a component, so its Awake is called by
        // hand to set the static instance before LoadConfig uses it. Loading is synchronous, so
        // StartGame can read the globals right after.
        ConfigManager configManager = new ConfigManager();
        configManager.Awake();
        ConfigManager.LoadConfig();
        StartGame();
        // Continue is only usable when LoadFile returns true.
        ContinueButton.interactable = SaveManager.Instance.LoadFile();
    }

    public void SaveGameData()
    {
        // Gathers state from this class, QuestManager, FieldManager and Quiz into one SaveData;
        // daily cash and maximum values are left out.
        SaveManager.Instance.Data = new SaveData(Money, Values, StoredProducts, StoredEmptyProducts, CorrectRecycled, UncorrectRecycled, MoneySpent, QuestManager.Instance.ActualQuestState, QuestManager.Instance.SkippedDays, FieldManager.Instance.Productions, m_LastEatenProducts, m_EatHealthBonus, Quiz.Instance.Questions, Quiz.Instance.CorrectAnswers, Quiz.Instance.IncorrectAnswers, DayCounter, DailyEatCounter);
    }

    /// <summary>
    /// Loads all the int and str-Dicitonary and manages them in the game
    /// </summary>
    public void LoadGame()
    {
        // Relies on StartGame having run first, since m_DailyCash and m_MaxValues are not restored
        // here. SkippedDays is set before LoadQuests, and Productions is set before RefreshFields
        // redraws the fields.
        SaveData tmpData = SaveManager.Instance.Data;
        Money = tmpData.Money;
        Values = tmpData.Values;
        StoredProducts = tmpData.StoredProducts;
        StoredEmptyProducts = tmpData.StoredEmptyProducts;
        CorrectRecycled = tmpData.CorrectRecycled;
        UncorrectRecycled = tmpData.UncorrectRecycled;
        MoneySpent = tmpData.MoneySpent;
        QuestManager.Instance.SkippedDays = tmpData.SkippedDays;
        QuestManager.Instance.LoadQuests(tmpData.ActualQuestState);
        FieldManager.Instance.Productions = tmpData.Productions;
        FieldManager.Instance.RefreshFields();
        Quiz.Instance.Questions = tmpData.Questions;
        Quiz.Instance.CorrectAnswers = tmpData.CorrectAnswers;
        Quiz.Instance.IncorrectAnswers = tmpData.IncorrectAnswers;
        DailyEatCounter = tmpData.DailyEatCounter;
        m_LastEatenProducts = tmpData.LastEatenProducts;
        m_EatHealthBonus = tmpData.EatHealthBonus;
        QuestManager.Instance.CheckForQuiz();
        DayCounter = tmpData.DayCounter;
        LeftDaysText.text = "Noch <br>" + (11 - DayCounter) + " Tage";
        RefreshUi();
    }

    public void CloseWindow(GameObject window)
    {
        // Only plays the close animation; the object stays active.
        window.GetComponent<Animation>().Play("CloseAnimation");
    }

    public void GoToMainMenu()
    {
        // Saving happens only after the game has started, so leaving from the start screen does
        // not write a file.
        if (Instance.GameStarted)
        {
            SaveManager.Instance.SaveFile();
        }
        SceneManager.LoadScene(0);
    }

    public void CloseGame()
    {
        if (Instance.GameStarted)
        {
            SaveManager.Instance.SaveFile();
        }
        // Must be set before Quit, because OnApplicationQuit cancels any quit while this is false.
        AllowQuit = true;
        Application.Quit();
    }

    /// <summary>
    /// Only CloseGame sets this to true.
    /// </summary>
    private bool AllowQuit;

    // the application is about to quit
    void OnApplicationQuit()
    {
        // Any quit not started through CloseGame is cancelled.
        if(AllowQuit == false)
        {
            Application.CancelQuit();
        }
    }

    /// <summary>
    /// Open certain window and waits 0.5 seconds to open again
    /// </summary>
    /// <param name="index">Window index (0=main, 1=market, 2=field, 3=quiz, 4=inventory, 5=menu)</param>
    public void OpenWindow(int index)
    {
        // Calls within 0.5 s of the last accepted one are ignored.
        if (m_WaitForOpen)
        {
            return;
        }
        m_WaitForOpen = true;
        if (index == 0)
        {
            Blocker.SetActive(false);
        }
        else
        {
            Blocker.SetActive(true);
        }
        foreach (Button but in ProductionButtons)
        {
            // Production buttons work only on the main window and only after SetGameStarted.
            but.interactable = (index == 0 && GameStarted);
        }
        // Windows[0] is never switched here. Every other window either opens or plays its close
        // animation and is switched off 0.5 s later, so windows that are already closed replay the
        // close animation on each call.
        for (int i = 1; i < Windows.Length; i++)
        {
            if (index == i)
            {
                Windows[i].SetActive(true);
                Windows[i].GetComponent<Animation>().Play("OpenAnimation");
            }
            else
            {
                StartCoroutine(LaterDeactivate(Windows[i]));
                Windows[i].GetComponent<Animation>().Play("CloseAnimation");
            }
        }
        m_CurrentWindow = index;
        StartCoroutine(WaitForOpen());
    }

    IEnumerator WaitForOpen()
    {
        yield return new WaitForSeconds(0.5f);
        m_WaitForOpen = false;
    }

    IEnumerator LaterDeactivate(GameObject gameObject)
    {
        // The delay lets the close animation play before the object is hidden.
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
    }
}
