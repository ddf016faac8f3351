/*
 * Plays sound effects from AudioSource components on this object, grouped by sound type into
 * pools. Awake pairs the sources with soundsList by position and builds the pools. Sounds play
 * only while the game loop is between its Started and PanicMode states.
 */
using Items;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using static GameManagement;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }

    private readonly Dictionary<Sounds, List<AudioSource>> audioSources = new Dictionary<Sounds, List<AudioSource>>();
    [SerializeField, Tooltip("The order of sounds, top to bottom, for the audio sources attached here")] List<Sounds> soundsList;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        AudioSource[] allAudioSources = GetComponents<AudioSource>();

        for (int i = 0; i < allAudioSources.Length; i++)
        {
            var audioSource = allAudioSources[i];
            // soundsList must have at least as many entries as there are AudioSource components. A
            // type listed more than once gets several sources, so that sound can overlap itself.
            var soundType = soundsList[i];

            if (audioSources.ContainsKey(soundType))
            {
                audioSources[soundType].Add(audioSource);
                continue;
            }

            audioSources.Add(soundType, new List<AudioSource> { audioSource });
        }
    }

    public void PlaySound(Sounds soundType)
    {
        var gameState = GameManagement.Instance._gameLoopState;

        // This relies on the enum order: Started itself is excluded, and PanicMode is included.
        if (gameState <= GameLoopState.Started || gameState > GameLoopState.PanicMode)
        {
            return;
        }

        // An idle source is preferred. If every source is busy, the one furthest into its clip is
        // restarted. A sound type with no registered source makes the dictionary lookup throw.
        AudioSource audioSource = audioSources[soundType].FirstOrDefault(x => !x.isPlaying);

        if (audioSource == null)
        {
            audioSource = audioSources[soundType].OrderByDescending(x => x.time).First();
        }

        audioSource.Stop();
        audioSource.Play();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
