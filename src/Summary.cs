/*
 * Shows the result of a recycling round. SetWindow writes the counts and applies a penalty to
 * Values[2] and a reward to Values[0], scaled by the config globals "false" and "correct". It
 * animates nonzero changes and spawns one icon per listed ID under the matching parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Summary : MonoBehaviour
{

    #region VARIABLES

    [SerializeField]
    private TextMeshProUGUI m_CounterCorrect;

    [SerializeField]
    private TextMeshProUGUI m_CounterFalse;

    public Transform CorrectTrashParent;
    public Transform FalseTrashParent;
    public GameObject TrashPrefab;

    #endregion

    public void SetWindow(int correct, int wrong, List<int> correctIds, List<int> wrongIds)
    {
        m_CounterCorrect.text = correct.ToString();
        m_CounterFalse.text = wrong.ToString();

        RemoveOldTrashChilds();

        // Example: 2 wrong with a "false" value of 5 gives -10, taken from Values[2], which is
        // then floored at 0.
        int tmpInt = -wrong * (int)ConfigManager.GetGlobal("false").VALUE;

        GameManager.Instance.Values[2] += tmpInt;

        if (GameManager.Instance.Values[2] < 0)
        {
            GameManager.Instance.Values[2] = 0;
        }

        if (tmpInt != 0)
        {
            StartCoroutine(GameManager.Instance.StartAddAmount(GameManager.Instance.ValueSlider[2].fillRect.transform, tmpInt));
        }

        // tmpInt still holds the penalty, so Values[0] gets reward plus penalty: -10 plus 3
        // correct at 4 each gives 2.
        tmpInt += correct * (int)ConfigManager.GetGlobal("correct").VALUE;

        GameManager.Instance.Values[0] += tmpInt;

        // Capped at m_MaxValues[0]; the animations still use the unclamped change.
        if (GameManager.Instance.Values[0] > GameManager.Instance.m_MaxValues[0])
        {
            GameManager.Instance.Values[0] = GameManager.Instance.m_MaxValues[0];
        }

        if (tmpInt !=0)
        {
            StartCoroutine(GameManager.Instance.StartAddAmount(GameManager.Instance.ValueSlider[0].fillRect.transform, tmpInt));
        }

        foreach (var index in wrongIds)
        {
            var tmpImage = Instantiate(TrashPrefab, FalseTrashParent).GetComponent<Image>();
            tmpImage.sprite = Resources.Load<Sprite>("Garbage/" + index);
        }

        foreach (var index in correctIds)
        {
            var tmpImage = Instantiate(TrashPrefab, CorrectTrashParent).GetComponent<Image>();
            tmpImage.sprite = Resources.Load<Sprite>("Garbage/" + index);
        }

        GameManager.Instance.RefreshUi();
    }

    /// <summary>
    /// Clears icons from an earlier round; Destroy removes them at frame end, after the new ones
    /// are added.
    /// </summary>
    private void RemoveOldTrashChilds()
    {
        if (FalseTrashParent.childCount > 0)
        {
            for (int i = FalseTrashParent.childCount - 1; i >= 0; i--)
            {
                Destroy(FalseTrashParent.GetChild(i).gameObject);
            }
        }

        if (CorrectTrashParent.childCount > 0)
        {
            for (int i = CorrectTrashParent.childCount - 1; i >= 0; i--)
            {
                Destroy(CorrectTrashParent.GetChild(i).gameObject);
            }
        }
    }
}
