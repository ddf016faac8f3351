using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : ScriptableObject
{
    public static SceneController Instance;

    //Build indexes. Not the same as the actual level index
    [HideInInspector] public int startScreen;
    [HideInInspector] public int resultScreen;
    [HideInInspector] public List<int> levelScenes;

    private SceneType _currentSceneType;
    /// <summary>
    /// Starts at -1 so the first Level load advances to index 0.
    /// </summary>
    private int _levelIndex = -1;

    /// <summary>
    /// The first instance constructed becomes Instance, and later ones leave it unchanged.
    /// </summary>
    public SceneController() 
    {
        if (Instance is null)
        {
            Instance = this;
        }
    }

    //This state machine for changing screens allows a nice way of toggling screens
    //this function can be called from anywhere, and behaviour will be consistent!
    public void LoadSceneOfType(SceneType type) 
    {
        switch (type)
        {
            case SceneType.Start:
                SceneManager.LoadScene(startScreen);
                break;
            case SceneType.Level:
                // Advances before loading and wraps to 0 past the last entry, e.g. with 3 levels
                // the order is 0, 1, 2, 0.
                _levelIndex++;
                if (_levelIndex >= levelScenes.Count)
                {
                    _levelIndex = 0; //Round robin on level load
                }
                SceneManager.LoadScene(levelScenes[_levelIndex]);
                break;
            case SceneType.Results:
                SceneManager.LoadScene(resultScreen);
                break;
            default:
                Debug.LogError($"Invalid scene type: ({type})");
              // Returns so an unknown type is not stored as the current scene type.
              return;
        }

        _currentSceneType = type;
    }

    public void LoadSpecificLevel(int buildIndex)
    {
        // A build index not in levelScenes still loads but leaves the round-robin position where
        // it was.
        if(levelScenes.Contains(buildIndex))
        {
            _levelIndex = levelScenes.IndexOf(buildIndex);
        }

        SceneManager.LoadScene(buildIndex);
    }
}
