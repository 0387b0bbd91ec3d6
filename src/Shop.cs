/*
 * Drives a shop panel with a fixed row of product slots. OpenTab filters ConfigManager's products
 * by TABNAME into m_ActualProducts and fills each slot's icon, name and price. The buy and info
 * actions map a slot index to the same list element. Enabling the panel opens tab 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Shop : MonoBehaviour
{
    [SerializeField]
    private Image[] m_ResourceIcon;

    [SerializeField]
    private TextMeshProUGUI[] m_ResourceText;

    [SerializeField]
    private TextMeshProUGUI[] m_PriceText;

    [SerializeField]
    private GameObject m_InfoObject;

    [SerializeField]
    private Animation m_InfoAnimation;

    [SerializeField]
    private TextMeshProUGUI m_InfoHeader;

    [SerializeField]
    private TextMeshProUGUI m_InfoOrigin;

    [SerializeField]
    private TextMeshProUGUI m_InfoText;

    [SerializeField]
    private Image m_InfoOriginIcon;

    [SerializeField]
    private Image m_InfoResourceIcon;

    /// <summary>
    /// Products of the open tab; element i belongs to slot i.
    /// </summary>
    private List<DataProduct> m_ActualProducts;

    public void BuyResource(int index)
    {
        // The index is the slot, not the product ID.
        GameManager.Instance.BuyResource(m_ActualProducts[index].ID);
    }

    public void ShowResourceInformation(int index)
    {
        m_InfoHeader.text = m_ActualProducts[index].PRODUCT;
        // Shows the origin and the production joined by " | ".
        m_InfoOrigin.text = m_ActualProducts[index].ORIGIN + " | " + m_ActualProducts[index].PRODUCTION;
        m_InfoText.text = m_ActualProducts[index].PRODUCTINFO;
        
        m_InfoOriginIcon.sprite = Resources.Load<Sprite>("Flags/" + m_ActualProducts[index].ORIGIN);

        m_InfoResourceIcon.sprite = Resources.Load<Sprite>("Products/" + m_ActualProducts[index].ID);

        m_InfoObject.gameObject.SetActive(true);
        m_InfoAnimation.Play("Open");
    }

    /// <summary>
    /// Plays Close and deactivates the panel within the same call.
    /// </summary>
    public void CloseResourceInformation()
    {
        m_InfoAnimation.Play("Close");
        m_InfoObject.gameObject.SetActive(false);
    }

    public void OpenTab(int index)
    {
        // Indexes outside 0..4 leave m_ActualProducts as it was.
        switch(index)
        {
            //Getreide
            case 0:
                m_ActualProducts = ConfigManager.GetProducts().FindAll(obj => obj.TABNAME == "Getreide");
                break;

            //Obst
            case 1:
                m_ActualProducts = ConfigManager.GetProducts().FindAll(obj => obj.TABNAME == "Obst");
                break;

            //Gemüse
            case 2:
                m_ActualProducts = ConfigManager.GetProducts().FindAll(obj => obj.TABNAME == "Gemüse");
                break;

            //Vegetarisch
            case 3:
                m_ActualProducts = ConfigManager.GetProducts().FindAll(obj => obj.TABNAME == "Vegetarisch");
                break;

            //Fleisch
            case 4:
                m_ActualProducts = ConfigManager.GetProducts().FindAll(obj => obj.TABNAME == "Fleisch");
                break;

            default:
                break;
        }

        // The three slot arrays are read in parallel, and the tab needs at least
        // m_ResourceIcon.Length products.
        for (int i = 0; i < m_ResourceIcon.Length; i++)
        {
            m_ResourceIcon[i].sprite = Resources.Load<Sprite>("Products/" + m_ActualProducts[i].ID);
            m_ResourceText[i].text = m_ActualProducts[i].PRODUCT;
            // F2 keeps two decimals, so a price of 1.5 shows as "1.50 €" with the current
            // culture's separator.
            m_PriceText[i].text = m_ActualProducts[i].PRICE.ToString("F2") + " €";

            // Rebuilds the parent layout now so it fits the new price text width.
            LayoutRebuilder.ForceRebuildLayoutImmediate(((RectTransform)m_PriceText[i].transform.parent));
        }
    }

    private void OnEnable()
    {
        OpenTab(0);
    }
}
