using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Enables the correct in-game ui elements at
    /// the right times.
    /// </summary>
    public class GameplayUi : MonoBehaviour
    {
        /// <summary>
        /// Indexed by player number, so it must hold at least as many entries as the largest
        /// NumberOfPlayers, or Enable throws.
        /// </summary>
        [SerializeField] private List<GameObject> playerUiElements;
        [SerializeField] private ScoreData scoreData;

        //Called by Unity when created.
        private void Awake()
        {
            Reset();
        }

        //Called by Unity when enabled.
        private void OnEnable()
        {
            Enable();
        }

        //Called by Unity when disabled.
        private void OnDisable()
        {
            Reset();
        }

        //Enables the correct ui elements.
        private void Enable()
        {
            // Only the first NumberOfPlayers panels are shown; with 2 players, entries 0 and 1
            // turn on and the rest stay hidden from Reset.
            for (var i = 0; i < scoreData.NumberOfPlayers; i++) playerUiElements[i].SetActive(true);
        }

        //Disables all ui elements, resets.
        private void Reset()
        {
            // Runs on Awake and OnDisable so every panel starts hidden before Enable picks the
            // active ones.
            foreach (var element in playerUiElements) element.SetActive(false);
        }
    }
}
