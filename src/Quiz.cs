/*
 * Runs a five-question quiz round drawn at random from a copy of the question pool, and tallies
 * the answers. StartQuiz resets the round counters and copies Questions. ShowNextQuestion draws
 * and removes a question, fills the four answer labels and disables the next button until an
 * answer is clicked. After the fifth question, the next call adds the round's tallies to the
 * running totals, pays one money unit per correct answer, and replaces Questions with the leftover
 * copy, so asked questions leave the pool.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Quiz : MonoBehaviour
{
    public static Quiz Instance;

    [SerializeField] TextMeshProUGUI m_QuestionText;
    [SerializeField] TextMeshProUGUI[] m_AnswerTexts;
    [SerializeField] Button[] m_AnswerButtons;
    [SerializeField] GameObject m_Blocker;
    [SerializeField] Button m_NextQuestionButton;
    [SerializeField] Button m_StartQuizButton;
    public List<DataQuestion> Questions;

    private List<DataQuestion> m_tmpQuestions;
    public int CorrectAnswers;
    private int m_tmpCorrectAnswers;
    public int IncorrectAnswers;
    private int m_tmpIncorrectAnswers;
    private int m_QuizCounter;
    private DataQuestion m_ActualQuestion;

    void Awake()
    {
        Instance = this;
    }

    public void StartQuiz()
    {

        if (Questions.Count == 0)
        {
            return;
        }

        m_QuizCounter = 0;
        m_tmpCorrectAnswers = 0;
        m_tmpIncorrectAnswers = 0;
        // Working on a copy keeps Questions untouched until the round ends.
        m_tmpQuestions = new List<DataQuestion>(Questions);
        ShowNextQuestion();
    }

    public void ShowNextQuestion()
    {

        // The counter rises once per shown question, so the sixth call after StartQuiz ends the
        // round.
        if (m_QuizCounter >= 5)
        {
            CorrectAnswers += m_tmpCorrectAnswers;
            IncorrectAnswers += m_tmpIncorrectAnswers;
            GameManager.Instance.AddMoney(m_tmpCorrectAnswers);
            Questions = new List<DataQuestion>(m_tmpQuestions);
            m_StartQuizButton.gameObject.SetActive(false);
            QuestManager.Instance.HandleButtonNextDay();
            m_StartQuizButton.gameObject.SetActive(false);
            GameManager.Instance.OpenWindow(0);

        }
        else
        {
            foreach (Button button in m_AnswerButtons)
            {
                button.image.color = Color.white;
            }

            m_ActualQuestion = GetQuestion();
            // Removing the drawn question stops it from repeating within the round.
            m_tmpQuestions.Remove(m_ActualQuestion);
            m_QuizCounter++;
            m_QuestionText.text = m_ActualQuestion.QUESTION;
            m_AnswerTexts[0].text = m_ActualQuestion.A;
            m_AnswerTexts[1].text = m_ActualQuestion.B;
            m_AnswerTexts[2].text = m_ActualQuestion.C;
            m_AnswerTexts[3].text = m_ActualQuestion.D;
            ShuffleAnswers();
            m_NextQuestionButton.interactable = false;
            m_Blocker.SetActive(false);
        }

    }

    void ShuffleAnswers()
    {

        // The integer Random.Range excludes its upper bound, giving 0 to 3, and the chosen label's
        // parent is moved to the front of its siblings.
        int random = Random.Range(0, 4);
        m_AnswerTexts[random].transform.parent.SetAsFirstSibling();

    }


    DataQuestion GetQuestion()
    {

        return m_tmpQuestions[Random.Range(0, m_tmpQuestions.Count)];
    }

    public void OnAnswerClicked(int index)
    {

        m_Blocker.SetActive(true);
        // CORRECT indexes m_AnswerButtons directly, so 2 turns the third button green, and the
        // blocker shown above stops further clicks.
        m_AnswerButtons[m_ActualQuestion.CORRECT].image.color = new Color(191f / 255f, 255f / 255f, 210f / 255f);
        if (index != m_ActualQuestion.CORRECT)
        {
            m_AnswerButtons[index].image.color = new Color(1, 162f / 255f, 223f / 255f);
            m_tmpIncorrectAnswers++;
        }
        else
        {
            m_tmpCorrectAnswers++;
        }
        m_NextQuestionButton.interactable = true;

    }

}
