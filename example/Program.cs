using System;
using System.IO;
using LANNEREL;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game as a device would: the splash scene, a tap, then the game scene, played by a
/// finger that holds to walk and swing and lets go to leave a pole. Prints what happens.
/// </summary>
public static class Program
{
    const float delta = 1f / 30f;

    static string last;
    static float swingStart;

    public static void Main()
    {
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");
        Console.WriteLine("> save folder: " + Application.persistentDataPath);

        Scenes.Register();
        Scenes.BuildSplash();
        Player.e_PlayerBounced += delegate () { Say("bounce, now heading " + Player.Instance.direction); };
        GameData.e_updateCollectableCount += delegate (int count) { Say("coin collected, coins: " + count); };
        CheckPoint.e_playerEntered += delegate (CheckPoint c, bool unlocked) { Say("checkpoint of " + c.thisLevel.name + (unlocked ? " (unlocked)" : " (locked)")); };
        GameData.e_levelUnlocked += delegate (string id) { Say("unlocked " + id); };

        for (int frame = 0; frame < 1800; frame++)
        {
            if (frame == 45)
            {
                Input.Click(0);
            }
            if (Player.Instance)
            {
                Play();
            }
            Engine.Step(delta);
            if (Player.Instance)
            {
                Report();
            }
            if (Player.Instance && UI.instance.endingScreen.activeSelf)
            {
                Say("the ending screen");
                break;
            }
        }
        Say("end of the run");
    }

    /// <summary>
    /// The finger: holds while waiting; on a pole, lets go heading right on a level's first try and
    /// after a whole turn heading up on later tries; answers the checkpoint panel with the video.
    /// </summary>
    static void Play()
    {
        Player player = Player.Instance;
        GameInput input = GameInput.Instance;
        if (player.state == Player.State.WaitingForInput && !input.Touching())
        {
            input.PointerUp();
            input.PointerDown();
        }
        bool swinging = player.state == Player.State.SwingingClockwise || player.state == Player.State.SwingingAntiClockwise;
        if (!swinging)
        {
            swingStart = Time.time;
        }
        else if (input.Touching() && (GameData.instance.deaths == 0 ? player.transform.up.x > 0.7f : Time.time - swingStart > 0.6f && player.transform.up.y > 0.9f))
        {
            Say("let go");
            input.PointerUp();
        }
        if (UI.instance.checkpointPanel.activeSelf && Time.frameCount % 30 == 0)
        {
            Say("answer: free video");
            UI.instance.checkpointPanel.transform.GetChild(2).GetComponent<Button>().onClick.Invoke();
        }
    }

    static void Report()
    {
        Player player = Player.Instance;
        LevelLoader loader = LevelLoader.instance;
        string now = string.Format("{0}, holding: {1}, levels: {2} / {3} / {4}, deaths: {5}, save files: {6}",
            player.state, player.m_pole != null, Name(loader.lastCheckpoint), Name(loader.currentLevel), Name(loader.nextLevel),
            GameData.instance.deaths, Directory.GetFiles(Application.persistentDataPath).Length);
        if (now != last)
        {
            Say(now + " at " + player.transform.position);
            last = now;
        }
    }

    static string Name(Level level)
    {
        return level ? level.name : "-";
    }

    static void Say(string line)
    {
        Console.WriteLine(string.Format("> [{0,6:F2}s] {1}", Time.time, line));
    }
}
