/*
 * Drives the game scene through its level loader to check how levels chain upward, what a
 * checkpoint costs, how each answer to a checkpoint moves the last checkpoint, how save files
 * rotate and recover, and what happens when a world's last level is left. Each test starts from
 * its own game state, advances time with the stepping helpers, and reads singletons such as the
 * level loader and the game data between steps. ReachCheckpoint is shared by several tests, and
 * CheckpointAnswers calls it again after each answer that leaves the last checkpoint at Jungle1.
 */
using System.IO;
using System.Linq;
using Analytics;
using LANNEREL;
using UnityEngine;
using Xunit;

/// <summary>
/// The level chain, checkpoints and their answers, saving, and the end of a world.
/// </summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// Walks the player into the checkpoint of the level above the first.
    /// </summary>
    static CheckPoint ReachCheckpoint()
    {
        // The checkpoint is read from the Jungle2 object before walking. The wait accepts either
        // the checkpoint holding the player or the last checkpoint already moved to it, so paths
        // that skip the wait, such as premium, also finish within 40 steps.
        CheckPoint c = GameObject.Find("Jungle2").GetComponent<Level>().checkPoint;
        Walk(0.5f, 14.5f, Direction.UP);
        StepUntil(() => c.waitingForPlayer || LevelLoader.instance.lastCheckpoint == c.thisLevel, 40);
        // One more step after the condition holds, so callers assert on the frame after it was
        // met.
        Step();
        return c;
    }

    /// <summary>
    /// Lists the files in persistentDataPath sorted by name, so First and Last give the lowest and
    /// highest names; the save tests treat Last as the newest save.
    /// </summary>
    static string[] Saves()
    {
        return Directory.GetFiles(Application.persistentDataPath).OrderBy(f => f).ToArray();
    }

    [Fact]
    public void LevelChain()
    {
        StartGame();
        LevelLoader loader = LevelLoader.instance;
        Assert.Equal("Jungle1", loader.currentLevel.name);
        Assert.Equal("Jungle2", loader.nextLevel.name);
        // Levels stack 14 units apart: Jungle2 sits at y 14, and after the checkpoint Jungle3 sits
        // at y 28.
        Assert.Equal(new Vector3(0, 14), loader.nextLevel.transform.position);

        ReachCheckpoint();
        Assert.Equal("Jungle2", loader.currentLevel.name);
        Assert.Equal("Jungle3", loader.nextLevel.name);
        Assert.Equal(new Vector3(0, 28), loader.nextLevel.transform.position);
        // While the checkpoint waits for an answer, lastCheckpoint still names Jungle1; dismissing
        // it keeps that value for the restart below.
        Assert.Equal("Jungle1", loader.lastCheckpoint.name);
        UI.instance.Dismiss();

        Level third = loader.nextLevel;
        // Restarting goes back to Jungle1, and the preloaded Jungle3 is destroyed; Unity's
        // overloaded == reports a destroyed object as null, hence Assert.True rather than
        // Assert.Null.
        loader.RestartLevel();
        Step();
        Assert.Equal("Jungle1", loader.currentLevel.name);
        Assert.Equal("Jungle2", loader.nextLevel.name);
        Assert.True(third == null);

        // A built level is registered under TUTORIAL before loading it, and the Jungle1 object
        // must be gone once the tutorial is in.
        Resources.Add("TUTORIAL", Scenes.BuildLevel("TUTORIAL", false));
        loader.LoadTutorial();
        Step();
        Assert.True(loader.TutorialLoaded);
        Assert.Null(GameObject.Find("Jungle1"));

        // The tutorial's checkpoint opens free: no panel, no wait.
        Step(20);
        Assert.False(loader.currentLevel.checkPoint.waitingForPlayer);
        Assert.False(UI.instance.checkpointPanel.activeSelf);
    }

    [Fact]
    public void Checkpoints()
    {
        StartGame();
        CheckPoint c = ReachCheckpoint();
        Assert.True(c.waitingForPlayer);
        Assert.Equal(c.transform.position, player.transform.position);
        Assert.Equal(Player.State.WaitingForInput, player.state);
        Assert.True(UI.instance.checkpointPanel.activeSelf);
        Press();
        Assert.False(GameInput.Instance.Touching());

        // Cost: 5 in the first world's first two levels, the remote value elsewhere.
        Assert.Equal(5, c.GetValue());
        // Jungle3's checkpoint lies outside the first world's first two levels and costs 15;
        // selecting world index 1 makes the same checkpoint c cost 15 as well.
        Assert.Equal(15, LevelLoader.instance.nextLevel.checkPoint.GetValue());
        GameData.instance.selectedWorld = WorldDefinition.GetAllDefinitions()[1];
        Assert.Equal(15, c.GetValue());
    }

    [Fact]
    public void CheckpointAnswers()
    {
        StartGame();
        CheckPoint c = ReachCheckpoint();
        // With zero coins, paying still releases the player and closes the panel, but
        // lastCheckpoint stays Jungle1, the coin count stays 0, and the analytics event records
        // enoughCoins as the string False.
        UI.instance.PayCoins();
        Assert.False(c.waitingForPlayer);
        Assert.False(UI.instance.checkpointPanel.activeSelf);
        Assert.Equal("Jungle1", LevelLoader.instance.lastCheckpoint.name);
        Assert.Equal(0, GameData.instance.GetCollectableCount());
        Assert.Equal("False", Flurry.Instance.events.Last().parameters["enoughCoins"]);

        ReachCheckpoint();
        // The ad manager is told no media is prepared, so choosing the video lets the player go
        // without moving lastCheckpoint.
        GameObject.Find("YumiManager").SendMessage("onIsMediaPrepared", "False");
        UI.instance.WatchVideo();
        Assert.False(c.waitingForPlayer);
        Assert.Equal("Jungle1", LevelLoader.instance.lastCheckpoint.name);

        ReachCheckpoint();
        UI.instance.Dismiss();
        Assert.Equal("dismiss", Flurry.Instance.events.Last().parameters["interactionType"]);
        Assert.Equal("Jungle1", LevelLoader.instance.lastCheckpoint.name);

        ReachCheckpoint();
        // This time the video answer is logged as advert, and two steps later lastCheckpoint moves
        // to Jungle2.
        UI.instance.WatchVideo();
        Assert.Equal("advert", Flurry.Instance.events.Last().parameters["interactionType"]);
        Step(2);
        Assert.Equal("Jungle2", LevelLoader.instance.lastCheckpoint.name);
        Assert.False(c.waitingForPlayer);
    }

    [Fact]
    public void CheckpointPaidWithCoinsIsSaved()
    {
        StartGame();
        // Starting with 7 coins, the checkpoint's cost of 5 leaves 2.
        GameData.instance.UpdateCollectableCount(7);
        ReachCheckpoint();
        UI.instance.PayCoins();
        Assert.Equal(2, GameData.instance.GetCollectableCount());
        Assert.Equal("Jungle2", LevelLoader.instance.lastCheckpoint.name);
        Assert.Equal("True", Flurry.Instance.events.Last().parameters["enoughCoins"]);

        // Paying writes exactly one save file; Engine.Reset reloads from it and restores
        // selectedLevel 1, the Jungle2 unlock and the 2 coins.
        Assert.Single(Saves());
        Engine.Reset();
        Assert.Equal(1, GameData.instance.selectedLevel);
        Assert.True(GameData.instance.IsLevelUnlocked("Jungle2"));
        Assert.Equal(2, GameData.instance.GetCollectableCount());
    }

    [Fact]
    public void PremiumUnlocksWithoutAsking()
    {
        // premium is set before StartGame, so the checkpoint passes straight to Jungle2 with no
        // wait and no panel.
        GameData.instance.premium = true;
        StartGame();
        CheckPoint c = ReachCheckpoint();
        Assert.False(c.waitingForPlayer);
        Assert.False(UI.instance.checkpointPanel.activeSelf);
        Assert.Equal("Jungle2", LevelLoader.instance.lastCheckpoint.name);
    }

    [Fact]
    public void DeathShowsAnInterstitialByTheTimer()
    {
        StartGame();
        var spy = GameObject.Find("YumiManager").AddComponent<AdSpy>();
        // A death at the very start shows no interstitial; only after Engine.Step(61) moves time
        // on does the next death show one.
        player.Kill();
        Step(30);
        Assert.Equal(Player.State.WaitingForInput, player.state);
        Assert.Equal(0, spy.shown);

        Engine.Step(61);
        player.Kill();
        Step(30);
        Assert.Equal(1, spy.shown);

        // After a failed preparation a death asks for a new ad, which the next death shows.
        spy.gameObject.SendMessage("onInterstitialPreparedFailed", "1");
        Engine.Step(61);
        player.Kill();
        Step(30);
        Assert.Equal(1, spy.shown);
        player.Kill();
        Step(30);
        Assert.Equal(2, spy.shown);

        // With premium set, a death after the timer has run again still shows no ad.
        GameData.instance.premium = true;
        Engine.Step(61);
        player.Kill();
        Step(30);
        Assert.Equal(2, spy.shown);
    }

    [Fact]
    public void SavingAndLoading()
    {
        GameData data = GameData.instance;
        data.UpdateCollectableCount(3);
        // Three saves leave two files, and the first one written is no longer among them.
        data.Save();
        string first = Saves().Single();
        data.Save();
        data.Save();
        Assert.Equal(2, Saves().Length);
        Assert.DoesNotContain(first, Saves());

        // A broken newest file is skipped for the one before it.
        File.WriteAllText(Saves().Last(), "broken");
        Engine.Reset();
        Assert.Equal(3, GameData.instance.GetCollectableCount());

        // The old single save file is read, then replaced by a numbered one.
        File.Move(Saves().First(), Path.Combine(Application.persistentDataPath, "saveFile.binary"));
        File.Delete(Saves().First());
        Engine.Reset();
        Assert.Equal(3, GameData.instance.GetCollectableCount());
        GameData.instance.Save();
        Assert.DoesNotContain("saveFile", Path.GetFileName(Saves().Single()));

        // With every file broken the game starts afresh in the first world.
        File.WriteAllText(Saves().Single(), "broken");
        Engine.Reset();
        Assert.Equal(0, GameData.instance.GetCollectableCount());
        Assert.Same(WorldDefinition.GetAllDefinitions()[0], GameData.instance.selectedWorld);
    }

    [Fact]
    public void FinishingAWorld()
    {
        WorldDefinition[] worlds = WorldDefinition.GetAllDefinitions();
        // With Jungle3 unlocked the game starts there; walking up leads into Purple1 with no
        // transition screen, and world 0's temple is marked completed.
        GameData.instance.UnlockLevel("Jungle3");
        StartGame();
        Walk(0.5f, 10.5f, Direction.UP);
        StepUntil(() => LevelLoader.instance.currentLevel.name == "Purple1", 60);
        Assert.True(GameData.instance.IsTempleCompleted(worlds[0]));
        Assert.True(GameData.instance.IsCurrentLevelLatest());
        Assert.False(UI.instance.transitionScreen.activeSelf);

        // Reef3 in world index 2 leads to the ending screen instead of another level and hides the
        // game screen; the completion survives Engine.Reset, so it was saved.
        GameData.instance.selectedWorld = worlds[2];
        GameData.instance.UnlockLevel("Reef3");
        LevelLoader.instance.LoadFromGameData();
        Step(20);
        Walk(0.5f, 10.5f, Direction.UP);
        StepUntil(() => UI.instance.endingScreen.activeSelf, 60);
        Assert.False(UI.instance.gameScreen.activeSelf);
        Engine.Reset();
        Assert.True(GameData.instance.IsTempleCompleted(worlds[2]));
    }
}
