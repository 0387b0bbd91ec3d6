/*
 * Runs three production fields. Each field is tracked in Productions as a pair of product id and
 * growth stage: -1/-1 means empty, 0 just started, 1 and 2 growing, and 3 ready to harvest.
 * StartProduction spends a stored product or kitchen garbage through GameManager to plant a field.
 * CountUpProductions advances planted fields one stage per day, and HandleClick toggles the
 * product menu, harvests or reports the days left. After each change RefreshFields redraws sprites
 * and pins, so LoadFields or a loaded Productions array must be in place before any of these run.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FieldManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; GameManager reaches this object through it for new games, loading, saving and
    /// the daily count-up.
    /// </summary>
    public static FieldManager Instance;
    /// <summary>
    /// Three rows, one per field, each holding {product id, stage}; the stage stops at 3, and -1 in
    /// both cells marks an empty field.
    /// </summary>
    public int[][] Productions;
    [SerializeField]
    private Animation[] m_Animation;
    [SerializeField]
    private Image[] m_Images;
    [SerializeField]
    private Transform[] m_Transforms;
    [SerializeField]
    private Image[] m_FieldParts;
    [SerializeField]
    private Image[] m_ResourcePins;
    public GameObject FlyingNumberPrefab;

    /// <summary>
    /// True while a field's product menu is open; HandleClick flips it and every planting closes
    /// the menu again.
    /// </summary>
    public bool ShowProducts;

    private void Awake()
    {
        Instance = this;
    }

    public void LoadFields()
    {
        // Resets all three fields to empty; GameManager calls this on a new game, while a loaded
        // game replaces the whole array instead.
        Productions = new int[3][];
        Productions[0] = new int[] { -1 ,-1};
        Productions[1] = new int[] { -1, -1 };
        Productions[2] = new int[] { -1, -1 };
    }

    public void CountUpProductions()
    {
        for (int i = 0; i < Productions.Length; i++)
        {
            // Empty fields (id -1) stay at -1 and finished ones stay at 3, so a field planted at
            // stage 0 is ready after three calls.
            if (Productions[i][0] != -1 && Productions[i][1] < 3)
            {
                Productions[i][1]++;
            }
        }
        RefreshFields();
    }

    public void RefreshFields()
    {
        for (int i = 0; i < Productions.Length; i++)
        {
            // Field 0 is made fully opaque first because the empty case below makes it almost
            // invisible; without this reset a replanted field 0 would stay hidden.
            if (i == 0)
            {
                m_Images[i].color = new Color(1f, 1f, 1f, 1f);
            }
            switch (Productions[i][1])
            {
                // Sprite names join the product id with a stage suffix, e.g. product 10 at stage 3
                // loads Farming/10finished; field 2 keeps its main image and only shows its pin.
                case 3:
                    if (i != 2)
                    {
                        m_Images[i].sprite = Resources.Load<Sprite>("Farming/" + Productions[i][0] + "finished");
                    }
                    m_ResourcePins[i].sprite = Resources.Load<Sprite>("Products/" + Productions[i][0]);
                    break;
                case 0:
                    if (i != 2)
                    {
                        m_Images[i].sprite = Resources.Load<Sprite>("Farming/" + Productions[i][0] + "started");
                    }
                    break;
                case 1:
                case 2:
                    if (i != 2)
                    {
                        m_Images[i].sprite = Resources.Load<Sprite>("Farming/" + Productions[i][0] + "notfinished");
                    }
                    break;
                // Stage -1 lands here and shows the per-field empty sprite, e.g. Farming/empty1
                // for field 1.
                default:
                    if (i != 2)
                    {
                        m_Images[i].sprite = Resources.Load<Sprite>("Farming/" + "empty" + i);
                    }
                    if (i == 0)
                    {
                        m_Images[i].color = new Color(1f, 1f, 1f, 0.003921569f);
                    }
                    break;
            }
            // The pin's parent object is shown only on a harvestable field.
            m_ResourcePins[i].transform.parent.gameObject.SetActive(Productions[i][1] == 3);
        }

        // These extra images mirror field 0's sprite and colour, so they also fade out while field
        // 0 is empty.
        foreach (Image image in m_FieldParts)
        {
            image.color = m_Images[0].color;
            image.sprite = m_Images[0].sprite;
        }
    }

    public void StartProduction(int productId)
    {
        int toRemove = productId;
        int index;
        // The id picks the field: 5 to 8 plant field 1, and 9 to 12 plant field 0. Any other id
        // uses field 2, where the planted product is always 13 and the given id is only the item
        // consumed; e.g. id 3 spends one unit of product 3 and sets field 2 to product 13.
        if (productId >= 5 && productId <= 8)
        {
            index = 1;
        }
        else if (productId >= 9 && productId <= 12)
        {
            index = 0;
        }
        else
        {
            index = 2;
            // -1 means paying with kitchen garbage instead of a stored product.
            if (productId == -1)
            {
                //chicken from Garbage
                CheckForGarbageChicken();
                return;
            }
            toRemove = productId;
            productId = 13;
        }

        if (!GameManager.Instance.RemoveResource(toRemove))
        {
            // On failure the field stays unchanged and a message names the missing product, looked
            // up by id in the product sheet.
            StartCoroutine(ShowFlyingText("Nicht genug " + ConfigManager.GetProducts().Find(obj => obj.ID == toRemove).PRODUCT, m_Transforms[index].transform));
        }
        else
        {
            Productions[index][0] = productId;
            Productions[index][1] = 0;
            m_Animation[index].Play("FadeOutProducts");
            ShowProducts = false;
            RefreshFields();
        }
    }

    private void CheckForGarbageChicken()
    {
        // Garbage ids 9, 11 and 7 are tried in that order, and only the first one in stock is
        // spent.
        if (GameManager.Instance.RemoveGarbage(9))
        {
            StartProductionGarbage();
        }
        else if (GameManager.Instance.RemoveGarbage(11))
        {
            StartProductionGarbage();
        }
        else if (GameManager.Instance.RemoveGarbage(7))
        {
            StartProductionGarbage();
        }
        else
        {
            StartCoroutine(ShowFlyingText("Nicht genug Küchenabfälle", m_Transforms[2].transform));
        }
    }

    private void StartProductionGarbage()
    {
        // Same end state as a successful StartProduction on field 2: product 13 at stage 0 with
        // the menu closed.
        Productions[2][0] = 13;
        Productions[2][1] = 0;
        m_Animation[2].Play("FadeOutProducts");
        ShowProducts = false;
        RefreshFields();
    }

    public void HandleClick(int index)
    {
        switch (Productions[index][1])
        {
            // Empty field: first close any other field's menu that is open, judged by its second
            // child being scaled above half, then toggle this field's menu.
            case -1:
                for (int i = 0; i < m_Animation.Length; i++)
                {
                    if (i != index)
                    {
                        if (m_Animation[i].transform.GetChild(1).localScale.x > 0.5f)
                        {
                            ShowProducts = false;
                            m_Animation[i].Play("FadeOutProducts");
                        }
                    }
                }
                if (!ShowProducts)
                {
                    m_Animation[index].Play("FadeInProducts");
                }
                else
                {
                    m_Animation[index].Play("FadeOutProducts");
                }
                ShowProducts = !ShowProducts;
                break;
            case 3:
                // A harvest yields 3 units and adds 1 to value index 2. The message is built
                // before the id is reset below, since its lookup reads Productions[index][0].
                GameManager.Instance.AddResource(Productions[index][0], 3);

                StartCoroutine(ShowFlyingText("+ 3 " + ConfigManager.GetProducts().Find(obj => obj.ID == Productions[index][0]).PRODUCT, m_Images[index].transform));
                Productions[index][0] = -1;
                Productions[index][1] = -1;
                GameManager.Instance.AddValue(2, 1);
                RefreshFields();
                break;
            default:
                // Stages 0 to 2 report the days left, e.g. stage 1 shows "Noch 2 Tage".
                StartCoroutine(ShowFlyingText("Noch " + (3 - Productions[index][1]) + " Tage", m_Images[index].transform));
                break;
        }
    }

    /// <summary>
    /// Coroutine for showFlying Text
    /// </summary>
    /// <param name="text"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    IEnumerator ShowFlyingText(string text, Transform parent)
    {
        // The text object lives under the given transform for one second, long enough for the
        // FlyUp animation, and is then destroyed.
        GameObject tmpObject = Instantiate(FlyingNumberPrefab, parent);
        tmpObject.GetComponent<TextMeshProUGUI>().text = text;
        tmpObject.GetComponent<Animation>().Play("FlyUp");
        yield return new WaitForSeconds(1f);
        Destroy(tmpObject.gameObject);
    }
}
