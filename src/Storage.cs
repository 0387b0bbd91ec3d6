/*
 * Lists stored products as clickable entries. Each enable clears the list and adds one entry per
 * product with a positive count. Clicking an entry eats one unit through GameManager, then
 * refreshes or removes that entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Storage : MonoBehaviour
{
    [SerializeField] private GameObject m_ContentParent;
    [SerializeField] private GameObject m_ResourcePrefab;
    [SerializeField] private ScrollRect m_ScrollRect;

    // Use this for initialization
    void OnEnable ()
    {
        DestroyAllChildren();
        LoadResources();
    }

    private void DestroyAllChildren()
    {
        // Counts down from childCount; Destroy defers the removal to frame end.
        for (int i = m_ContentParent.transform.childCount; i > 0; --i)
        {
            Destroy(m_ContentParent.transform.GetChild(i - 1).gameObject);
        }
    }

    /// <summary>
    /// Added after the eat listener, so it sees the count after eating; an entry at zero or below
    /// is removed at once.
    /// </summary>
    private void CheckForAmount(ResourceData button, int resourceId)
    {
        if (GameManager.Instance.StoredProducts[resourceId] <= 0)
        {
            DestroyImmediate(button.gameObject);
        }
        else
        {
            button.AmountText.text = "x " + GameManager.Instance.StoredProducts[resourceId];
        }
    }

    private void LoadResources()
    {
        foreach (KeyValuePair<int, int> resource in GameManager.Instance.StoredProducts)
        {
            if (resource.Value > 0)
            {
                var tmpObject = Instantiate(m_ResourcePrefab, m_ContentParent.transform).GetComponent<ResourceData>();

                // The icon path is Products/ plus the product ID.
                tmpObject.ResourceIcon.sprite = Resources.Load<Sprite>("Products/" + resource.Key);
                tmpObject.ResourceText.text = ConfigManager.GetProducts().Find(obj => obj.ID == resource.Key).PRODUCT;
                tmpObject.AmountText.text = "x " + resource.Value;

                // The key captured by both listeners.
                int tmpIntKey = resource.Key;


                tmpObject.Button.onClick.AddListener(() => GameManager.Instance.EatResource(tmpIntKey, tmpObject.Button.transform));
                tmpObject.Button.onClick.AddListener(() => CheckForAmount(tmpObject, tmpIntKey));
            }
        }

        // Zero scrolls the list to its bottom.
        m_ScrollRect.verticalNormalizedPosition = 0;
    }
}
