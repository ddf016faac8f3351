using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;


public class ScoreManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Player1Total;
    [SerializeField] private TextMeshProUGUI Player2Total;
    [SerializeField] private TextMeshProUGUI Player3Total;
    [SerializeField] private TextMeshProUGUI Player4Total;
    [SerializeField] private TextMeshProUGUI VictorText;
    [SerializeField] private ScoreData scoreData; 
    
    private const string VictoryPhrase = " is the winner!";
    private const string TiePhrase = "It's a tie!";

    // Start is called before the first frame update
    void Start()
    {
        /*The score data was never implemented properly, 
        so this logic is essentially just wrapping around a static score data object.*/
        var P1Score = scoreData.playerScores.ElementAtOrDefault(0);
        // ElementAtOrDefault gives 0 for a missing slot, so a shorter list still fills every
        // total.
        var P2Score = scoreData.playerScores.ElementAtOrDefault(1);
        var P3Score = scoreData.playerScores.ElementAtOrDefault(2);
        var P4Score = scoreData.playerScores.ElementAtOrDefault(3);

        // The first $ is a literal dollar sign and the second starts interpolation, e.g. 40 shows
        // as $40.
        Player1Total.text = $"${P1Score}";
        Player2Total.text = $"${P2Score}";
        Player3Total.text = $"${P3Score}";
        Player4Total.text = $"${P4Score}";

        // All four equal counts as a tie, including all zero.
        if(P1Score == P2Score && P2Score == P3Score && P3Score == P4Score)
        {
            VictorText.text = TiePhrase;
            return;
        }

        //Thank you, minesweeper for the first experience with comparing and finding max values in an array ): 

        var isMultipleUsers = false;
        var victors = new List<string>();
        // Starting at 0 means a negative score is never counted as a victor.
        var maxScore = 0;

        for (int i = 0; i < scoreData.playerScores.Count; i++)
        {
            var score = scoreData.playerScores[i];

            if(score < maxScore)
            {
                continue;
            }

            // A strictly higher score drops earlier victors, and an equal one joins them. E.g.
            // scores 5, 8, 8, 2 give "Players 2, 3 win!".
            if(score > maxScore) //New max score.
            {
                victors.Clear();
                isMultipleUsers = false;
                maxScore = score;
            }
            else //Multiple wins
            {
                isMultipleUsers = true;
            }

            victors.Add((i + 1).ToString());
        }

        VictorText.text = "Player" + (isMultipleUsers ? "s" : string.Empty) + " " 
            + string.Join(", ", victors) + " win" + (isMultipleUsers ? string.Empty : "s") + "!";
    }
}
