/*
 * Holds the button, icon, name and amount labels of one storage entry.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResourceData : MonoBehaviour {

    public Button Button;
    public Image ResourceIcon;
    public TextMeshProUGUI ResourceText;
    public TextMeshProUGUI AmountText;
}
