// Plays the part of the Unity engine: loads the scene, steps the frames and turns a player's typed
// commands into clicks, key presses and drags, then prints what changed on screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Host
{
    private const float c_FrameTime = 0.1f;

    private readonly TextWriter m_Output;
    private Dictionary<GameObject, (string Path, string Value, Transform Parent)> m_Screen = Screen();

    public Host(TextWriter output)
    {
        m_Output = output;
    }

    public static void Main()
    {
        // The save file goes to the current directory unless GAME_DATA_PATH names another folder.
        Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Application.persistentDataPath;
        var tmpHost = new Host(Console.Out);
        tmpHost.Start();
        string tmpLine;
        while (Application.isPlaying && (tmpLine = Console.ReadLine()) != null)
        {
            tmpHost.Run(tmpLine);
        }
        if (!Application.isPlaying)
        {
            Console.WriteLine("The game quit.");
        }
    }

    public void Start()
    {
        SceneManager.AddScene(0, Scene.Build);
        SceneManager.LoadScene(0);
        Frames(2);
        Print();
    }

    /// <summary>
    /// Runs one command (click NAME, key NAME, drag ITEM BIN), prints the changes at once and again
    /// after 2 seconds of frames.
    /// </summary>
    public void Run(string command)
    {
        string[] tmpWords = command.Trim().Split(' ', 2);
        string tmpArgument = tmpWords.Length > 1 ? tmpWords[1].Trim() : "";
        bool tmpDone = tmpWords[0] switch
        {
            "click" => Click(tmpArgument),
            "key" => Key(tmpArgument),
            "drag" => Drag(tmpArgument),
            _ => false
        };
        if (!tmpDone)
        {
            m_Output.WriteLine("cannot " + command.Trim());
        }
        Print();
        Frames(2);
        Print();
    }

    /// <summary>
    /// Clicks the active, interactable button of that name, or the inventory entry whose label reads it.
    /// </summary>
    private bool Click(string name)
    {
        List<Button> tmpButtons = Objects(Scene.Canvas).Select(obj => obj.GetComponent<Button>())
            .Where(obj => obj != null && obj.interactable && !Covered(obj.transform)).ToList();
        Button tmpButton = tmpButtons.FirstOrDefault(obj => obj.name == name)
            ?? tmpButtons.FirstOrDefault(obj => obj.GetComponent<ResourceData>()?.ResourceText.text == name);
        if (tmpButton == null)
        {
            return false;
        }
        tmpButton.OnPointerClick(new PointerEventData());
        return true;
    }

    private bool Key(string name)
    {
        if (!Enum.TryParse(name, out KeyCode tmpKey))
        {
            return false;
        }
        Input.PressKey(tmpKey);
        return true;
    }

    /// <summary>
    /// The EventSystem's part on the recycling screen: pointer down on the item, the pointer moved to
    /// the bin over a frame, pointer enter, up and exit there.
    /// </summary>
    private bool Drag(string argument)
    {
        string[] tmpNames = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (tmpNames.Length != 2 || !Scene.Recycling.gameObject.activeInHierarchy)
        {
            return false;
        }
        GameObject tmpItem = Objects(Scene.Recycling.TrashParent).LastOrDefault(obj => obj.name == tmpNames[0]);
        GameObject tmpBin = Objects(Scene.Recycling.transform).FirstOrDefault(obj => obj.CompareTag("Can") && obj.name == tmpNames[1]);
        if (tmpItem == null || tmpBin == null)
        {
            return false;
        }
        var tmpData = new PointerEventData { position = tmpItem.transform.position };
        Input.mousePosition = tmpItem.transform.position;
        Scene.Recycling.OnPointerDown(tmpData);
        Input.mousePosition = tmpBin.transform.position;
        PlayerLoop.Step(c_FrameTime);
        tmpData.position = tmpBin.transform.position;
        Scene.Recycling.OnPointerEnter(tmpData);
        Scene.Recycling.OnPointerUp(tmpData);
        Scene.Recycling.OnPointerExit(tmpData);
        return true;
    }

    /// <summary>
    /// A click doesn't reach a button that a panel drawn above it covers: an active later sibling of
    /// the button or of one of its parents with a sized image, as the blockers are.
    /// </summary>
    private static bool Covered(Transform button)
    {
        for (Transform t = button; t.parent != null; t = t.parent)
        {
            bool tmpAbove = false;
            for (int i = 0; i < t.parent.childCount; i++)
            {
                Transform tmpSibling = t.parent.GetChild(i);
                Image tmpImage = tmpSibling.GetComponent<Image>();
                if (tmpAbove && tmpSibling.gameObject.activeSelf && tmpImage != null && tmpImage.raycastTarget
                    && ((RectTransform)tmpSibling).sizeDelta.x > 0)
                {
                    return true;
                }
                tmpAbove |= tmpSibling == t;
            }
        }
        return false;
    }

    private void Frames(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / c_FrameTime); i++)
        {
            PlayerLoop.Step(c_FrameTime);
        }
    }

    /// <summary>
    /// Prints one line a change: texts, meter values, sprites and colours of images, locked buttons,
    /// and objects shown or hidden.
    /// </summary>
    private void Print()
    {
        var tmpScreen = Screen();
        foreach (GameObject obj in Objects(Scene.Canvas))
        {
            tmpScreen[obj] = (Path(obj.transform), Describe(obj), obj.transform.parent);
        }
        // Of what is gone, only the topmost part is named.
        foreach (var pair in m_Screen)
        {
            if (!tmpScreen.ContainsKey(pair.Key) && (pair.Value.Parent == Scene.Canvas || tmpScreen.ContainsKey(pair.Value.Parent.gameObject)))
            {
                m_Output.WriteLine(pair.Value.Path + ": hidden");
            }
        }
        foreach (var pair in tmpScreen)
        {
            if (!m_Screen.TryGetValue(pair.Key, out var tmpBefore) || tmpBefore.Value != pair.Value.Value)
            {
                m_Output.WriteLine(pair.Value.Path + ": " + pair.Value.Value);
            }
        }
        m_Screen = tmpScreen;
    }

    private static Dictionary<GameObject, (string Path, string Value, Transform Parent)> Screen()
    {
        return new Dictionary<GameObject, (string Path, string Value, Transform Parent)>(ReferenceEqualityComparer.Instance);
    }

    private static string Path(Transform obj)
    {
        return obj.parent == Scene.Canvas ? obj.name : Path(obj.parent) + "/" + obj.name;
    }

    private static string Describe(GameObject obj)
    {
        var tmpParts = new List<string>();
        if (obj.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI tmpText)
        {
            tmpParts.Add((tmpText.text ?? "").Replace("<br>", ""));
        }
        if (obj.GetComponent<Slider>() is Slider tmpSlider)
        {
            tmpParts.Add(tmpSlider.value.ToString("F2"));
        }
        if (obj.GetComponent<Image>() is Image tmpImage)
        {
            if (tmpImage.sprite != null)
            {
                tmpParts.Add(tmpImage.sprite.name);
            }
            if (tmpImage.color != Color.white)
            {
                Color c = tmpImage.color;
                tmpParts.Add("#" + string.Concat(new[] { c.r, c.g, c.b, c.a }.Select(v => ((int)Math.Round(v * 255)).ToString("X2"))));
            }
        }
        if (obj.GetComponent<Button>() is Button tmpButton && !tmpButton.interactable)
        {
            tmpParts.Add("locked");
        }
        return tmpParts.Count == 0 ? "shown" : string.Join(" | ", tmpParts);
    }

    /// <summary>
    /// The active objects under parent, parents before their children.
    /// </summary>
    private static IEnumerable<GameObject> Objects(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject tmpChild = parent.GetChild(i).gameObject;
            if (tmpChild.activeSelf)
            {
                yield return tmpChild;
                foreach (GameObject obj in Objects(tmpChild.transform))
                {
                    yield return obj;
                }
            }
        }
    }
}
