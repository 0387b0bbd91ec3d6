/*
 * Runs a drag-and-drop trash sorting round on a UI canvas. On each enable the counters reset and,
 * half a second later, one trash image spawns under TrashParent per unit in GameManager's
 * StoredEmptyProducts. A pointer down on a Trash-tagged graphic starts a drag that Update follows
 * with the cursor. A pointer up over a Can-tagged graphic scores and destroys the item. When no
 * trash remains, EndRecycling opens the Summary window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Recycling : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    #region VARIABLES

    public GraphicRaycaster GraphicRaycaster;
    public Canvas Canvas;
    public GameObject ButtonClose;
    public Transform TrashParent;
    /// <summary>
    /// Item being carried; its name holds the product key as text, set in LoadTrash and parsed on
    /// drop.
    /// </summary>
    public GameObject DraggedObject;
    public Summary SummaryWindow;

    [SerializeField]
    private GameObject m_TrashPrefab;

    [SerializeField]
    private GameObject m_TrashTarget;

    [SerializeField]
    private GameObject m_TrashMarker;

    /// <summary>
    /// True from a pointer down on trash until the next pointer up; Update and OnPointerUp act only
    /// while it is set.
    /// </summary>
    public bool m_Dragging = false;

    public int CounterCorrect;
    public int CounterFalse;

    /// <summary>
    /// Distinct product IDs sorted correctly or wrongly this round; a repeated ID is added once.
    /// </summary>
    public List<int> CorrectIds;
    public List<int> FalseIds;

    /// <summary>
    /// Can entered last, kept so the exit animation plays on it once.
    /// </summary>
    private Animation m_SavedAnimation;

    #endregion

    #region UNITY METHODS

    private void Update()
    {
        if (m_Dragging)
        {
            Vector2 handlePosition;
            // Converts the cursor into canvas-local coordinates and back to world space so the
            // item follows it.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GraphicRaycaster.transform as RectTransform, 
                                                                    Input.mousePosition, Canvas.worldCamera, out handlePosition);

            DraggedObject.transform.position = Canvas.transform.TransformPoint(handlePosition);
        }
    }

    private void LoadTrash()
    {
        // Example: entries {3: 2, 20: 1} spawn two items named "3" and none for key 20; keys with
        // a count of zero or less spawn nothing.
        foreach (KeyValuePair<int, int> garbage in GameManager.Instance.StoredEmptyProducts)
        {
            if (garbage.Value > 0)
            {
                if (garbage.Key == 20)
                {
                    continue;
                }

                for (int i = 0; i < garbage.Value; i++)
                {
                    var newTrash = Instantiate(m_TrashPrefab, TrashParent).GetComponent<Image>();
                    // The int overload of Random.Range excludes its maximum, so x lands in -60..59
                    // and y in -50..49.
                    newTrash.transform.localPosition = new Vector3(Random.Range(-60, 60), Random.Range(-50, 50), 0);
                    newTrash.sprite = Resources.Load<Sprite>("Garbage/" + garbage.Key);
                    newTrash.name = garbage.Key + "";

                    if (garbage.Key == 1)
                    {
                        if (QuestManager.Instance.ActiveQuest[2])
                        {
                            StartCoroutine(QuestCheck(newTrash.gameObject));
                        }
                    }
                }
            }
        }        

        ButtonClose.SetActive(true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        var raycastResults = new List<RaycastResult>();
        GraphicRaycaster.Raycast(eventData, raycastResults);

        foreach (var raycastResult in raycastResults)
        {
            if (raycastResult.gameObject.CompareTag("Trash"))
            {
                if (!m_Dragging)
                {
                    m_Dragging = true;
                    DraggedObject = raycastResult.gameObject;
                    // Stops the carried image from catching raycasts; only the first Trash hit is
                    // taken.
                    DraggedObject.GetComponent<Image>().raycastTarget = false;
                    break;
                }                
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (m_SavedAnimation == null)
        {
            return;
        }

        m_SavedAnimation.Play("PointerExit");
        m_SavedAnimation = null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        var raycastResults = new List<RaycastResult>();
        GraphicRaycaster.Raycast(eventData, raycastResults);

        foreach (var raycastResult in raycastResults)
        {
            if (raycastResult.gameObject.CompareTag("Can"))
            {
                m_SavedAnimation = raycastResult.gameObject.GetComponent<Animation>();
                m_SavedAnimation.Play("PointerEnter");
                break;
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_Dragging == false)
        {
            return;
        }

        m_Dragging = false;
        DraggedObject.GetComponent<Image>().raycastTarget = true;

        var raycastResults = new List<RaycastResult>();
        GraphicRaycaster.Raycast(eventData, raycastResults);

        if (raycastResults.Count == 0)
        {
            return;
        }

        foreach (var raycastResult in raycastResults)
        {
            if (raycastResult.gameObject.CompareTag("Can"))
            {
                // The name is parsed as an int for the lookup and as a truncated float for the
                // key; a name like "7" gives 7 both ways.
                var product = ConfigManager.GetProducts().Find(obj => obj.ID == int.Parse(DraggedObject.name));
                // Sets the stored count of the whole key to zero, not down by one.
                GameManager.Instance.StoredEmptyProducts[(int)float.Parse(DraggedObject.name)] = 0;
                // DestroyImmediate drops the child at once, so the childCount check below excludes
                // it; Destroy would wait until frame end.
                DestroyImmediate(DraggedObject.gameObject);

                // Recycling is correct
                if (raycastResult.gameObject.name.Equals(product.RECYCLING))
                {
                    CounterCorrect++;

                    if (!CorrectIds.Contains(product.ID))
                    {
                        CorrectIds.Add(product.ID);
                    }
                }
                else
                {
                    CounterFalse++;

                    if (!FalseIds.Contains(product.ID))
                    {
                        FalseIds.Add(product.ID);
                    }
                }

                // The last item dropped into a can ends the round.
                if (TrashParent.childCount == 0)
                {
                    EndRecycling();
                }
                break;
            }
        }

        // Also runs when the raycast hit no can, leaving the item where it was released.
        ButtonClose.SetActive(TrashParent.childCount == 0);        
    }

    /// <summary>
    /// Opens the summary with this round's counts and IDs, then adds the counts to GameManager's
    /// running totals.
    /// </summary>
    private void EndRecycling()
    {
        SummaryWindow.gameObject.SetActive(true);
        SummaryWindow.SetWindow(CounterCorrect, CounterFalse, CorrectIds, FalseIds);

        GameManager.Instance.CorrectRecycled += CounterCorrect;
        GameManager.Instance.UncorrectRecycled += CounterFalse;
    }

    #endregion

    #region PRIVATE METHODS

    private void OnEnable()
    {
        CounterCorrect = 0;
        CounterFalse = 0;

        CorrectIds = new List<int>();
        FalseIds = new List<int>();

        ButtonClose.SetActive(false);
        StartCoroutine(LaterLoadTrash());
    }

    private void OnDisable()
    {
        // Clears leftover items so the next round spawns fresh from stored counts.
        if (TrashParent.childCount == 0)
        {
            return;
        }

        for (int i = TrashParent.childCount - 1; i >= 0; i--)
        {
            Destroy(TrashParent.GetChild(i).gameObject);
        }
    }

    #endregion

    #region COROUTINES

    private IEnumerator LaterLoadTrash()
    {
        yield return new WaitForSeconds(0.5f);

        LoadTrash();
    }

    /// <summary>
    /// Swings the marker back and forth between the trash item and the target; the sine maps time
    /// to a 0..1 range. Once the item is destroyed, the loop ends and the marker is hidden, until
    /// the loop of another marked item shows it again.
    /// </summary>
    private IEnumerator QuestCheck(GameObject trashObject)
    {        
        m_TrashMarker.transform.position = trashObject.transform.position;

        // Unity's null check is true for destroyed objects, so the drop ends this loop.
        while (trashObject != null)
        {
            m_TrashMarker.SetActive(true);
            // The factor (sin(2t)+1)/2 is 0.5 at t = 0, reaches 1 at t ≈ 0.79 s, and repeats every
            // π seconds.
            m_TrashMarker.transform.position = Vector3.Lerp(trashObject.transform.position, m_TrashTarget.transform.position,
                (Mathf.Sin(2 * Time.time) + 1) / 2);

            yield return new WaitForEndOfFrame();
        }
        m_TrashMarker.SetActive(false);
    }

    #endregion
}
