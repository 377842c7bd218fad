/*
 * Keeps one persistent holder of checkpoint and collectable progress, and defines a serializable
 * data shape that carries the same two numbers. Listeners subscribe to a static event that reports
 * each new collectable total.
 */
using System;

using UnityEngine;

[Serializable]
public class GameStatData
{
    public int lastSavedCheckPointNumber;
    public int collectableCount;

    public GameStatData()
    {
    }

    public GameStatData(int lastSavedCheckPointNumber, int collectableCount)
    {
        this.lastSavedCheckPointNumber = lastSavedCheckPointNumber;
        this.collectableCount = collectableCount;
    }
}

public class GameStats : MonoBehaviour
{
    public delegate void GameStatsEvent(int i);
    public static event GameStatsEvent e_collectableCountUpdate;

    public static GameStats Instance { get; private set; }

    public int lastSavedCheckPointNumber;
    public int collectableCount;
    public bool reset;


    private void Awake()
    {
        // A second instance, such as one in a reloaded scene, destroys itself, so the surviving
        // object keeps its counts across scene loads.
        if (Instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void AddCollectableCount(int inc)
    {
        collectableCount += inc;

        // Subscribers receive the new total, not the increment.
        if (e_collectableCountUpdate != null)
        {
            e_collectableCountUpdate(collectableCount);
        }
    }

}
