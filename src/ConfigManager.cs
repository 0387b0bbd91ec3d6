using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public abstract class ConfigItem
{
    /// <summary>
    /// For quick access up the item from an index in the dictionary
    /// </summary>
    [NonSerialized]
    public int ConfigTableId;

    protected ConfigItem()
    {
        Id = -1;
    }

    public int Id { get; set; }
    public string Name { get; set; }
}

/// <summary>
/// Represent Question
/// </summary>
[Serializable]
public class DataQuestion: ConfigItem
{
    public DataQuestion()
    {
    }

    public int ID { get; set; }
    public string QUESTION { get; set; }
    public string A { get; set; }
    public string B { get; set; }
    public string C { get; set; }
    public string D { get; set; }
    public int CORRECT { get; set; }
}

/// <summary>
/// Represent Product
/// </summary>
public class DataProduct: ConfigItem
{
    public DataProduct()
    {
    }

    public int ID { get; set; }
    public string PRODUCT { get; set; }
    public string TABNAME { get; set; }
    public float PRICE { get; set; }
    public int VALUE_ENVIRONMENT { get; set; }
    public int VALUE_ECONOMY { get; set; }
    public int VALUE_COMMUNITY { get; set; }
    public int VALUE_HEALTH { get; set; }
    public string RECYCLING { get; set; }
    public string ORIGIN { get; set; }
    public string PRODUCTINFO { get; set; }
    public string PRODUCTION { get; set; }
}

/// <summary>
/// Represent Global Game Stats
/// </summary>
public class DataGlobal: ConfigItem
{
    public DataGlobal()
    { }

    public string GLOBALNAME { get; set; }
    public float VALUE { get; set; }
}

/// <summary>
/// Config manager to load in the Config
/// Attention! uses only generic Stats, If another Lists or Pages are needed the code should be changed
/// </summary>
public class ConfigManager
{
    private enum Sheets
    {
        PRODUCTS,
        GLOBALS,
        QUESTIONS,
    }
    
    /// <summary>
    /// Is loading and Parsing the JSON into the Game
    /// </summary>
    public static bool Loading;
    /// <summary>
    /// List fields of each sheet name of excel
    /// </summary>
    /// <returns></returns>
    private static List<DataProduct> configProduct;
    private static List<DataQuestion> configQuestion;
    private static List<DataGlobal> configGlobal;

    private static ConfigManager instance;

    /// <summary>
    /// Parse JSON-String into clases which is a list of excel pages
    /// </summary>
    private class Config
    {
        public List<ExcelSheet> Sheets { get; set; }
    }

    private class ExcelSheet
    {
        public List<List<string>> Data { get; set; }
    }

    private Config config;

    [SerializeField]
    private bool useRemoteConfig = false;
    [SerializeField]
    private string configVersion = "0.0.1";
    
    /// <summary>
    /// Returns list of products
    /// </summary>
    /// <returns></returns>
    public static List<DataProduct> GetProducts()
    {
        // Products are parsed once and cached; an empty result is parsed again on the next call.
        if (configProduct != null && configProduct.Count > 0) return configProduct;
        configProduct = new List<DataProduct>();
        
        List<List<string>> tmpProducts = instance.config.Sheets[(int) Sheets.PRODUCTS].Data;
        //problem because first line is name for columns
        for (int i = 1; i < tmpProducts.Count; i++)
        {
            List<string> tmpProduct = tmpProducts[i];
            // Cells are read in groups of 13 per product, although only 12 are used; a row can
            // hold several products.
            for (int j = 0; j < tmpProduct.Count; j += 13)
            {
                DataProduct tmpD = new DataProduct();
                // Numbers are parsed as float first so cells like "5.0" still give an int; the
                // parse uses the invariant culture, as the config's cells have a decimal point.
                tmpD.ID = (int)float.Parse(tmpProduct[j], CultureInfo.InvariantCulture);
                tmpD.PRODUCT = tmpProduct[j + 1];
                tmpD.TABNAME = tmpProduct[j + 2];
                tmpD.PRICE = float.Parse(tmpProduct[j + 3], CultureInfo.InvariantCulture);
                tmpD.VALUE_ENVIRONMENT = (int)float.Parse(tmpProduct[j + 4], CultureInfo.InvariantCulture);
                tmpD.VALUE_ECONOMY = (int)float.Parse(tmpProduct[j + 5], CultureInfo.InvariantCulture);
                tmpD.VALUE_COMMUNITY = (int)float.Parse(tmpProduct[j + 6], CultureInfo.InvariantCulture);
                tmpD.VALUE_HEALTH = (int)float.Parse(tmpProduct[j + 7], CultureInfo.InvariantCulture);
                tmpD.RECYCLING = tmpProduct[j + 8];
                tmpD.ORIGIN = tmpProduct[j + 9];
                // Column 10 is PRODUCTION and column 11 is PRODUCTINFO, the reverse of the
                // property order.
                tmpD.PRODUCTION = tmpProduct[j + 10];
                tmpD.PRODUCTINFO = tmpProduct[j + 11];
                configProduct.Add(tmpD);
            }
        }
        return configProduct;
    }

    /// <summary>
    /// Returns certain global Stat
    /// </summary>
    /// <param name="globalName"></param>
    /// <returns></returns>
    public static DataGlobal GetGlobal(string globalName)
    {
        // Globals are not cached; each call searches the sheet again and returns null for an
        // unknown name.
        configGlobal = new List<DataGlobal>();

        List<List<string>> tmpGlobals = instance.config.Sheets[(int) Sheets.GLOBALS].Data;

        for (int i = 1; i < tmpGlobals.Count; i++)
        {
            if (tmpGlobals[i][0] == globalName)
            {
                // The first matching row wins; column 0 is the name and column 1 the value.
                return (new DataGlobal
                {
                    GLOBALNAME = tmpGlobals[i][0],
                    VALUE = float.Parse(tmpGlobals[i][1], CultureInfo.InvariantCulture)
                });
            }
        }
        return null;
    }

    /// <summary>
    /// Returns list of questions
    /// </summary>
    /// <returns></returns>
    public static List<DataQuestion> GetQuestions()
    {
        if (configQuestion != null && configQuestion.Count > 0) return configQuestion;
        configQuestion = new List<DataQuestion>();
        
        List<List<string>> tmpQuestions = instance.config.Sheets[(int) Sheets.QUESTIONS].Data;
        for (int i = 1; i < tmpQuestions.Count; i++)
        {
            List<string> tmpQuestion = tmpQuestions[i];
            DataQuestion tmpD = new DataQuestion();
            // Question rows are one per line: id, text, four answers, then the correct-answer
            // column.
            tmpD.ID = (int) float.Parse(tmpQuestion[0], CultureInfo.InvariantCulture);
            tmpD.QUESTION = tmpQuestion[1];
            tmpD.A = tmpQuestion[2];
            tmpD.B = tmpQuestion[3];
            tmpD.C = tmpQuestion[4];
            tmpD.D = tmpQuestion[5];
            tmpD.CORRECT = (int) float.Parse(tmpQuestion[6], CultureInfo.InvariantCulture);
            configQuestion.Add(tmpD);
        }
        return configQuestion;
    }

    /// <summary>
    /// Loads the config from a static method
    /// </summary>
    public static void LoadConfig()
    {
        Debug.Log("Loading Config");
        Loading = true;

        // Loading is synchronous, so Loading is false again by the time this returns.
        instance.LoadConfigFromResources();
        
    }

    public void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Loads from Resources called config.json 
    /// </summary>
    private void LoadConfigFromResources()
    {
        // Resources.Load takes the path without extension, so this expects an asset whose name
        // itself is "config.json".
        string tmpJson = Resources.Load<TextAsset>("config.json").text;
        config = JsonConvert.DeserializeObject<Config>(tmpJson);
        instance.config = config;
        Debug.Log(instance.config.Sheets);
        Loading = false;
        // Subscribers are notified only after config has been assigned.
        if (OnInitialized != null)
        {
            Debug.Log("Config Loaded");
            OnInitialized();
        }
    }

    public delegate void ConfigDelegate();

    public static event ConfigDelegate OnInitialized;

    void OnDisable()
    {
        OnInitialized = null;
    }
}
