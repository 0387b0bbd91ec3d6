using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leads the player through one quest a day and locks the next day button while the open quest's
/// task is undone.
/// </summary>
public class QuestManager : MonoBehaviour
{
    public static QuestManager Instance;

    public GameObject QuestTextParent;
    /// <summary>
    /// One flag per quest; only the open quest's flag is true.
    /// </summary>
    public bool[] ActiveQuest;
    public int ActualQuestState;
    /// <summary>
    /// Days ended after the last quest
    /// </summary>
    public int SkippedDays;

    [SerializeField]
    private TextMeshProUGUI m_QuestText;

    [SerializeField]
    private Button m_NextDayButton;

    [SerializeField]
    private Button m_StartQuizButton;

    /// <summary>
    /// Quest texts by state (0=eat, 1=quiz, 2=recycling, 3=field)
    /// </summary>
    private string[] m_QuestTexts = new string[]
    {
        "Kaufe im Markt Lebensmittel ein und iss etwas aus deinem Vorrat.",
        "Beantworte die Fragen im Quiz.",
        "Sortiere deinen Müll in die richtigen Tonnen.",
        "Pflanze etwas auf einem Feld an."
    };

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Added after the scene's GameManager.NextDay listener, so it runs once the day has changed.
        m_NextDayButton.onClick.AddListener(OnNextDay);
    }

    private void OnNextDay()
    {
        if (ActualQuestState < m_QuestTexts.Length)
        {
            LoadQuests(ActualQuestState + 1);
        }
        else
        {
            SkippedDays++;
        }
        CheckForQuiz();
    }

    /// <summary>
    /// Opens quest state; from state 4 on no quest is open.
    /// </summary>
    /// <param name="state"></param>
    public void LoadQuests(int state)
    {
        ActualQuestState = state;
        ActiveQuest = new bool[m_QuestTexts.Length];
        if (state < m_QuestTexts.Length)
        {
            ActiveQuest[state] = true;
            m_QuestText.text = m_QuestTexts[state];
            QuestTextParent.SetActive(true);
        }
        HandleButtonNextDay();
    }

    /// <summary>
    /// Locks the next day button while nothing is eaten on quest 0 or no question is answered on
    /// quest 1; quests 2 and 3 only guide.
    /// </summary>
    public void HandleButtonNextDay()
    {
        bool tmpLocked = false;
        if (ActiveQuest[0])
        {
            // Eating turns each unit into its waste.
            tmpLocked = !GameManager.Instance.StoredEmptyProducts.Values.Any(obj => obj > 0);
        }
        else if (ActiveQuest[1])
        {
            tmpLocked = Quiz.Instance.CorrectAnswers + Quiz.Instance.IncorrectAnswers == 0;
        }
        m_NextDayButton.interactable = !tmpLocked;
    }

    /// <summary>
    /// Shows the quiz start button from quest 1 on while a quiz of five questions is left.
    /// </summary>
    public void CheckForQuiz()
    {
        m_StartQuizButton.gameObject.SetActive(ActualQuestState >= 1 && Quiz.Instance.Questions.Count >= 5);
        // LoadGame restores the quiz counts after LoadQuests.
        HandleButtonNextDay();
    }
}
