/*
 * Appends the scores held in a ScoreData asset to a playtest log, one line per call.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.IO;

public class DataCollector : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
    public void RecordData(ScoreData data)
    {
        // The true flag opens the file for appending, so lines from earlier runs are kept.
        StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/playtests.txt", true);
        string s = "";
        foreach (int i in data.playerScores)
        {
            s += i.ToString() + "\t";
        }
        sw.WriteLine(s);
        sw.Close();
    }
}
