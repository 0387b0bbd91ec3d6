/*
 * Keeps one SaveData, set as the static Instance in Awake, and moves it between memory and
 * save.dat under Application.persistentDataPath as JSON.
 */
using UnityEngine;
using System.IO;
using Newtonsoft.Json;

public class SaveManager : MonoBehaviour {

    public static SaveManager Instance;
    public SaveData Data;


	// Use this for initialization
	void Awake ()
    {
        Instance = this;	
	}
	
	public void SaveFile()
    {
        var path = Application.persistentDataPath + "/save.dat";
        FileStream file;

        if (File.Exists(path))
        {
            // Truncate empties an existing save, so a shorter JSON text leaves no old bytes
            // behind.
            file = new FileStream(path, FileMode.Truncate);
        }
        else
        {
            file = File.Create(path);
        }

        // Runs before Data is serialized.
        GameManager.Instance.SaveGameData();

        var writer = new StreamWriter(file);
        writer.Write(JsonConvert.SerializeObject(Data));
        writer.Flush();
        file.Close();

        Debug.Log("Save");
    }

    public bool LoadFile()
    {
        var path = Application.persistentDataPath + "/save.dat";
        FileStream file;
        if (File.Exists(path))
        {
            file = File.OpenRead(path);
        }
        else
        {
            Debug.LogError("File not found");

            return false;
        }

        try
        {
            var reader = new StreamReader(file);
            SaveData tmpData = JsonConvert.DeserializeObject<SaveData>(reader.ReadToEnd());
            file.Close();

            // Data is replaced only after parsing succeeds; on an exception it keeps its old value
            // and false is returned.
            Data = tmpData;

            return true;
        }
        catch(System.Exception e)
        {
            System.Console.WriteLine(e);
            file.Close();

            return false;
        }
    }

}
