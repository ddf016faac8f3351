/*
 * Places each joining player at the next spawn point and gives it the inventory display and colour
 * at the same join index, then adds it to the camera targets. The join count lives in the shared
 * ScoreData asset. When the count reaches the number of spawn points, joining stops until
 * ReenablePlayerJoining is called.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UI;

public class PlayerManager : MonoBehaviour
{
    private bool _playerJoiningEnabled = true;

    public static PlayerManager instance;

    public UnityEvent<int> onPlayerAdded;

    [SerializeField] private List<Transform> playerSpawnPoints;

    public List<Color> playerColourIndex;

    [SerializeField] private List<InventoryManager> playerInventoryDisplays;
    [SerializeField] private ScoreData scoreData;

    private void Awake()
    {
        if(instance != null)
        {
            // Only the first instance stays registered; a later copy removes just this component,
            // not its GameObject.
            Destroy(this);
            return;
        }

        instance = this;
    }

    public void SetUpPlayer(Player player, IEnumerable<Material> playerMaterials)
    {
        if(_playerJoiningEnabled == false)
        {
            return;
        }

        // Post-increment: the first player gets ID 0 and NumberOfPlayers becomes 1, so IDs index
        // the spawn, display and colour lists directly.
        var playerID = scoreData.NumberOfPlayers++;

        var spawnPoint = playerSpawnPoints[playerID];
        
        player.transform.position = spawnPoint.position;

        player.inventoryManager = playerInventoryDisplays[playerID];

        var playerColor = playerColourIndex[playerID];

        foreach(var material in playerMaterials)
        {
            material.color = playerColor;
        }

        onPlayerAdded?.Invoke(playerID);

        CinemachineHelper.instance.AddTarget(player.transform, 1f, 1f);

        // With four spawn points, the fourth join makes the count 4 and closes joining.
        if (scoreData.NumberOfPlayers >= playerSpawnPoints.Count)
        {
            _playerJoiningEnabled = false;
            PlayerInputManager.instance.DisableJoining();
            this.enabled = false;
        };
    }

    public void ReenablePlayerJoining()
    {
        _playerJoiningEnabled = true;
        PlayerInputManager.instance.EnableJoining();
        this.enabled = true;
    }
}
