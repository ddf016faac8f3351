/*
 * Shared asset holding per-player scores and the join count; Initialise resets the count to zero
 * and sets four zero scores.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ScoreData", menuName = "Score data object")]
public class ScoreData : ScriptableObject
{
    public List<int> playerScores;
    public int NumberOfPlayers;

    public void Initialise()
    {
        NumberOfPlayers = 0;
        playerScores = new List<int> { 0, 0, 0, 0 };
    }
}
