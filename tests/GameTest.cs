using System;
using System.IO;
using System.Reflection;
using LANNEREL;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with the example's levels registered, no listeners left on
/// the game's static events, and a save folder of its own.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        foreach (Type t in typeof(Player).Assembly.GetTypes())
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !t.ContainsGenericParameters)
                {
                    f.SetValue(null, null);
                }
            }
        }
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
        Application.systemLanguage = SystemLanguage.English;
        Scenes.Register();
    }

    protected static Player player { get { return Player.Instance; } }

    protected static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Step(1f / 30f);
        }
    }

    protected static void StepUntil(Func<bool> condition, int frames = 120)
    {
        for (int i = 0; i < frames && !condition(); i++)
        {
            Step();
        }
        Assert.True(condition());
    }

    /// <summary>
    /// The game scene, started and settled on the first checkpoint.
    /// </summary>
    protected static Player StartGame()
    {
        Scenes.BuildGame();
        Step(20);
        return Player.Instance;
    }

    protected static void Press()
    {
        GameInput.Instance.PointerUp();
        GameInput.Instance.PointerDown();
    }

    /// <summary>
    /// Puts the player at (x, y), heading d, and walks.
    /// </summary>
    protected static void Walk(float x, float y, Direction d)
    {
        StepUntil(delegate () { Press(); return GameInput.Instance.Touching(); }, 30);
        player.transform.SetParent(null);
        player.transform.position = new Vector3(x, y);
        player.SetDirection(d);
        Press();
        Step(2);
    }

    protected static GameObject Thing(string name, float x, float y)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y);
        return go;
    }

    protected static BoxCollider2D Box(GameObject go, bool trigger, float w = 1, float h = 1)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = trigger;
        box.size = new Vector2(w, h);
        return box;
    }

    /// <summary>
    /// A block at (24.5, 0.5) whose left face sticks, turned so that its right points out of the wall.
    /// </summary>
    protected static StickyEdge StickyWall()
    {
        Box(Thing("Block", 24.5f, 0.5f), false).gameObject.AddComponent<Block>();
        GameObject face = Thing("Sticky", 24f, 0.5f);
        face.transform.rotation = Quaternion.AngleAxis(180, Vector3.forward);
        Box(face, true, 0.4f);
        var sticky = face.AddComponent<StickyEdge>();
        sticky.direction = Direction.LEFT;
        return sticky;
    }

    /// <summary>
    /// Raises a static event of the game as its class does.
    /// </summary>
    protected static void Raise(Type type, string name, params object[] args)
    {
        ((Delegate)type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))?.DynamicInvoke(args);
    }

    protected static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }
}

/// <summary>
/// Counts the interstitials the ad service shows, through the callback it sends.
/// </summary>
public class AdSpy : MonoBehaviour
{
    public int shown;

    void onInterstitialExposure(string data) { shown++; }
}

/// <summary>
/// Positions within a distance of each other.
/// </summary>
public class Near : System.Collections.Generic.IEqualityComparer<Vector3>
{
    readonly float tolerance;

    public Near(float tolerance) { this.tolerance = tolerance; }

    public bool Equals(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) <= tolerance; }

    public int GetHashCode(Vector3 v) { return 0; }
}
