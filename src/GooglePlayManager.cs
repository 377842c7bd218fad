/*
 * Connects the game to Google Play Games and turns gameplay events into achievement reports.
 * Authenticate configures and activates the Play Games platform, then signs the local user in.
 * Only when sign-in succeeds does the callback report worlds already completed and subscribe
 * handlers to static events from checkpoints, level ends, collection, the player, buttons,
 * crumbling blocks and push blocks. Counter handlers compare the current total from GameData with
 * the total they saw on the previous event and report once that total crosses its threshold. Every
 * report is made at 100 percent and only logs its result.
 */
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using LANNEREL;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    /// <summary>
    /// Totals seen on the previous event of each kind; they start at 0 each session, so the first
    /// event after launch with a total already past the threshold reports once more.
    /// </summary>
    private int _lastBounces;
    private int _lastSwings;
    private int _lastSwitches;
    private int _lastCrumbles;
    private int _lastSlides;

    public void Authenticate()
    {
        var config = new PlayGamesClientConfiguration.Builder().Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Debug.Log("Attempting Google Play Games Login...");

        // Sign-in completes through the callback, and subscriptions happen there, so no gameplay
        // event is handled before a successful sign-in.
        Social.localUser.Authenticate(AuthenticationCallback);
    }

    private void AuthenticationCallback(bool b)
    {
        Debug.Log("Google Play Games Authentication: " + GetResult(b));

        if (!b)
        {
            return;
        }


        // Reports worlds GameData already marks as completed, which the end-of-world subscription
        // below would not cover.
        foreach (var worldDefinition in WorldDefinition.GetAllDefinitions())
        {
            if (GameData.instance.IsTempleCompleted(worldDefinition))
            {
                HandleWorldFinished(worldDefinition);
            }
        }

        CheckPoint.e_playerEntered += HandleCheckpointEnter;
        EndLevel.e_worldFinished += HandleWorldFinished;
        GameData.e_collectedAll += HandleAllCollected;
        Player.e_PlayerBounced += HandlePlayerBounced;
        Player.e_PlayerSwung += HandlePlayerSwung;
        DoorButton.e_ButtonPressed += HandleButtonPressed;
        CrumblingBlock.e_Crumble += HandleCrumble;
        PushBlock.e_Pushed += HandleSlide;
    }

    void HandleSlide()
    {
        int track = GameData.instance.TotalSlides;

        // Reports only when the threshold is crossed: with _lastSlides 9 and a new total of 10 it
        // reports, but at 11 with _lastSlides 10 it does not.
        if (track >= 10 && _lastSlides < 10)
        {
            Social.ReportProgress("CgkIiYf6tecdEAIQDQ", 100.0f, b => Debug.Log(GetResult(b)));
        }

        _lastSlides = track;
    }

    void HandleCrumble()
    {
        int track = GameData.instance.TotalCrumbles;

        if (track >= 10 && _lastCrumbles < 10)
        {
            Social.ReportProgress("CgkIiYf6tecdEAIQDA", 100.0f, b => Debug.Log(GetResult(b)));
        }

        _lastCrumbles = track;
    }

    private void HandleButtonPressed()
    {
        int track = GameData.instance.TotalSwitches;

        if (track >= 10 && _lastSwitches < 10)
        {
            Social.ReportProgress("CgkIiYf6tecdEAIQCw", 100.0f, b => Debug.Log(GetResult(b)));
        }

        _lastSwitches = track;
    }

    private void HandlePlayerSwung()
    {
        int track = GameData.instance.TotalSwings;

        // Same crossing rule as the block counters, with a threshold of 100.
        if (track >= 100 && _lastSwings < 100)
        {
            Social.ReportProgress("CgkIiYf6tecdEAIQCg", 100.0f, b => Debug.Log(GetResult(b)));
        }

        _lastSwings = track;
    }

    private void HandlePlayerBounced()
    {
        int track = GameData.instance.TotalBounces;

        if (track >= 100 && _lastBounces < 100)
        {
            Social.ReportProgress("CgkIiYf6tecdEAIQCQ", 100.0f, b => Debug.Log(GetResult(b)));
        }

        _lastBounces = track;
    }

    private void HandleAllCollected(string s)
    {
        var allWorlds = WorldDefinition.GetAllDefinitions();
        bool allUnlocked = true;

        // No early exit: AllCoinsCheck reports each fully collected world's achievement as a side
        // effect, so every world must still be checked after one fails.
        foreach (var world in allWorlds)
        {
            if (!AllCoinsCheck(world))
            {
                allUnlocked = false;
            }
        }

        // The overall achievement needs every world to pass AllCoinsCheck.
        if (allUnlocked)
        {
            Social.ReportProgress("CgkIiYf6tecdEAIQCA", 100.0f, b => Debug.Log(GetResult(b)));
        }
    }

    private static bool AllCoinsCheck(WorldDefinition world)
    {
        // True when no level lacks a full collection, so a world with no levels counts as
        // complete.
        bool allCollected = !world.levels.Any(level => !GameData.instance.AllCollected(level));

        if (!allCollected)
        {
            return false;
        }

        string achievementId;

        // Names other than the two listed fall to the default ID.
        switch (world.name)
        {
            case "Purple Temple":
                achievementId = "CgkIiYf6tecdEAIQBQ";
                break;
            case "Barrier Reef Temple":
                achievementId = "CgkIiYf6tecdEAIQBw";
                break;
            default:
                achievementId = "CgkIiYf6tecdEAIQAw";
                break;
        }

        Social.ReportProgress(achievementId, 100.0f, b => Debug.Log("Achievement Unlock " + GetResult(b)));
        return true;
    }

    private void HandleWorldFinished(WorldDefinition worldDefinition)
    {
        string achievementId;

        // World names other than the two listed fall to the default ID.
        switch(worldDefinition.name)
        {
            case "Purple Temple":
                achievementId = "CgkIiYf6tecdEAIQBA";
                break;
            case "Barrier Reef Temple":
                achievementId = "CgkIiYf6tecdEAIQBg";
                break;
            default:
                achievementId = "CgkIiYf6tecdEAIQAg";
                break;
        }

        Social.ReportProgress(achievementId, 100.0f, b => Debug.Log("Achievement Unlock " + GetResult(b)));
    }

    private static string GetResult(bool b)
    {
        return b ? "successful" : "unsuccessful";
    }

    private void HandleCheckpointEnter(CheckPoint checkPoint, bool b1)
    {
        // Checkpoints numbered below 2 are ignored.
        if (checkPoint.number < 2)
        {
            return;
        }

        Social.ReportProgress("CgkIiYf6tecdEAIQAQ", 100.0f, b => Debug.Log("Achievement Looting Time: " + GetResult(b)));
    }

    public void ShowAchievementsMenu()
    {
        Social.ShowAchievementsUI();
    }
}
