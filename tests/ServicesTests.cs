/*
 * Tests the sound manager, localised text, the achievement, ad and analytics services, button and
 * touch feedback, splash scene loading, hit stop, idle-and-flee steering, text spawning, a
 * scene-persistent stats singleton, and the sequence, status and direction helpers. Each fact
 * builds its objects with GameObject and AddComponent, advances time through the inherited Step
 * helper or Engine.Step, and then asserts on component state. Several facts change process-wide
 * values such as Application.systemLanguage, Console.Out, Time.timeScale and Input, so the order
 * of steps inside a fact matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Analytics;
using Google2u;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using LANNEREL;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Sound, text, the online services, screen parts and helpers, and the rules they rest on.
/// </summary>
public class ServicesTests : GameTest
{
    [Fact]
    public void Sound()
    {
        var sound = new GameObject("Sound").AddComponent<SoundManager>();
        // Two effect sources are asked for. The test later reads sources[2] as the music source,
        // so it relies on the effect sources coming first among the child AudioSources.
        sound.numberOfSources = 2;
        sound.clips = new[] { "A", "B" }.Select(n => new SoundManager.Clip { name = n, clip = new AudioClip { name = n } }).ToArray();
        // Asked before its Start.
        sound.PlayClip("A");
        // With only two sources, the asserts expect A on source 0 and B on source 1. The repeated
        // request for A must not leave both sources holding A.
        sound.PlayClip("A");
        sound.PlayClip("B");
        AudioSource[] sources = sound.GetComponentsInChildren<AudioSource>();
        // The three requests came before Start ran. The asserts after this step show they were
        // kept and played once Start had run.
        Step();
        Assert.True(sources[0].isPlaying && sources[0].clip.name == "A");
        Assert.True(sources[1].isPlaying && sources[1].clip.name == "B");

        // An unknown id is only a warning.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        // The warning is captured by redirecting Console.Out. Output is restored before the
        // assert, so later output goes back to the real console.
        Console.SetOut(log);
        sound.PlayClip("Nope");
        Console.SetOut(console);
        Assert.Contains("Couldn't find SFX clip: Nope", log.ToString());

        // The music fades to the new clip and back to the volume it had.
        AudioSource music = sources[2];
        music.volume = 0.8f;
        var song = new AudioClip();
        sound.PlayBacking(song);
        // After 30 steps the fade has finished. The volume is back to the 0.8 it had before, not
        // left at a faded level.
        Step(30);
        Assert.Same(song, music.clip);
        Assert.Equal(0.8f, music.volume);
        // Muting the backing affects the music source, and muting effects affects both effect
        // sources.
        sound.MuteBacking(true);
        sound.MuteSFX(true);
        Assert.True(music.mute && sources[0].mute && sources[1].mute);
        // ToggleBacking(false) stops the music instead of only muting it.
        sound.ToggleBacking(false);
        Assert.False(music.isPlaying);

        // A button's click and an animation event near the screen play their clips.
        var button = new GameObject("Button").AddComponent<ButtonSFX>();
        button.onClickSFX = "B";
        // Only ButtonSFX was added, yet the next lines fetch a Button, so the Button comes along
        // with ButtonSFX.
        Step();
        sources[1].Stop();
        // Source 1 was freed just before the click, but the click's clip B is expected on source
        // 0.
        button.GetComponent<Button>().onClick.Invoke();
        Step();
        Assert.True(sources[0].isPlaying && sources[0].clip.name == "B");
        // The camera sits at the origin and is tagged MainCamera, so the animator's nearness check
        // has a camera to measure against.
        GameObject cam = Thing("Camera", 0, 0);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        var animated = Thing("Animated", 100, 0).AddComponent<AnimatorSFX>();
        var clip = animated.gameObject.AddComponent<Animator>();
        // The event on state Step calls PlaySFX with "A" at time 0 of that state.
        clip.AddEvent("Step", "PlaySFX", 0, "A");
        sources[1].Stop();
        clip.SetTrigger("Step");
        Step(2);
        // At x = 100, far from the camera, the event fires but no sound plays. The same event at
        // the origin plays A on source 1.
        Assert.False(sources[1].isPlaying);
        animated.transform.position = Vector3.zero;
        clip.SetTrigger("Step");
        Step(2);
        Assert.True(sources[1].isPlaying && sources[1].clip.name == "A");
    }

    [Fact]
    public void LocalisedTextFollowsTheSystemLanguage()
    {
        var go = new GameObject("Text");
        // The object is inactive while Key and the fonts are set. The text and font are applied on
        // activation, and each later off/on cycle re-applies them for the new language.
        go.SetActive(false);
        var text = go.AddComponent<TextMeshProUGUI>();
        var localised = go.AddComponent<LocalisedText>();
        localised.Key = Localisation.rowIds.Tutorial1;
        localised.RomanFontFile = new TMP_FontAsset();
        localised.ChineseFontFile = new TMP_FontAsset();
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        go.SetActive(true);
        Assert.Equal("按住\n开始回转", text.text);
        Assert.Same(localised.ChineseFontFile, text.font);

        Application.systemLanguage = SystemLanguage.English;
        go.SetActive(false);
        go.SetActive(true);
        Assert.Equal("Hold to swing", text.text);
        Assert.Same(localised.RomanFontFile, text.font);

        // Traditional Chinese has its own text, different from the simplified row, but it uses the
        // same Chinese font.
        Application.systemLanguage = SystemLanguage.ChineseTraditional;
        go.SetActive(false);
        go.SetActive(true);
        Assert.Equal("按住\n開始回轉", text.text);
        Assert.Same(localised.ChineseFontFile, text.font);

        // A language the text has no column for.
        Application.systemLanguage = (SystemLanguage)100;
        // For a language with no column, both the text and the font fall back to the English row
        // and the Roman font.
        go.SetActive(false);
        go.SetActive(true);
        Assert.Equal("Hold to swing", text.text);
        Assert.Same(localised.RomanFontFile, text.font);

        // An unknown row id gives null instead of throwing.
        Assert.Null(Localisation.Instance.GetRow("Nope"));
    }

    [Fact]
    public void Achievements()
    {
        GameData.instance.UnlockNextWorld();
        // The world was unlocked before authentication, and the id below is present right after
        // Authenticate. So signing in reports what was already earned.
        GooglePlayManager.instance.Authenticate();
        // The recorded reports map each achievement id to the value reported for it.
        Dictionary<string, double> reported = PlayGamesPlatform.Instance.achievements;
        Assert.True(reported.ContainsKey("CgkIiYf6tecdEAIQAg"));

        for (int i = 0; i < 9; i++)
        {
            Raise(typeof(CrumblingBlock), "e_Crumble");
        }
        // Nine crumbles report nothing for this id. The tenth reports it, while a further id is
        // still absent.
        Assert.False(reported.ContainsKey("CgkIiYf6tecdEAIQDA"));
        Raise(typeof(CrumblingBlock), "e_Crumble");
        Assert.True(reported.ContainsKey("CgkIiYf6tecdEAIQDA"));
        Assert.False(reported.ContainsKey("CgkIiYf6tecdEAIQDQ"));
        reported.Clear();
        Raise(typeof(CrumblingBlock), "e_Crumble");
        // After clearing, an eleventh crumble reports nothing, so this achievement is not reported
        // again for each crumble past ten.
        Assert.Empty(reported);

        // Every coin: the last world's achievement and the one for all worlds.
        foreach (WorldDefinition world in WorldDefinition.GetAllDefinitions())
        {
            foreach (string level in world.levels)
            {
                // Each level gets a one-flag collectable array set to true, which marks every coin
                // in every world as collected.
                GameData.instance.UpdateCollectables(level, new[] { true });
            }
        }
        Assert.True(reported.ContainsKey("CgkIiYf6tecdEAIQBw"));
        Assert.True(reported.ContainsKey("CgkIiYf6tecdEAIQCA"));
    }

    [Fact]
    public void Ads()
    {
        var yumi = new GameObject("YumiManager");
        yumi.AddComponent<YumiManager>();
        var spy = yumi.AddComponent<AdSpy>();
        // This step runs the components' Start before any ad is asked for.
        Step();
        bool closed = false;
        YumiManager.ShowInterstitial().ThenDo(() => closed = true);
        Assert.Equal(1, spy.shown);
        Assert.False(closed);
        Step(2);
        // The promise is not resolved at the moment of showing. It resolves only after two steps,
        // once the interstitial has closed.
        Assert.True(closed);

        // Not prepared: nothing is shown and the promise resolves at once.
        yumi.SendMessage("onInterstitialPreparedFailed", "1");
        closed = false;
        YumiManager.ShowInterstitial().ThenDo(() => closed = true);
        Assert.True(closed);
        // The count stays at 1, confirming that nothing new was shown.
        Assert.Equal(1, spy.shown);

        YumiManager.UpdateVideoStatus();
        Assert.True(YumiManager.VideoReady);
        YumiManager.ShowVideo();
        Step(2);
        // Two steps let the video finish and record its outcome.
        Assert.True(YumiManager.LastVideoSuccess);
    }

    [Fact]
    public void AnalyticsEvents()
    {
        StartGame();
        LANNERELAnalytics.instance.CompleteCurrentLevel("Jungle1");
        var e = Flurry.Instance.events.Last();
        // A passed level is logged as levelPass, with the id under the key "level id".
        Assert.Equal(("levelPass", "Jungle1"), (e.name, e.parameters["level id"]));
        LANNERELAnalytics.instance.SendCheckpointInteraction(LANNERELAnalytics.CheckpointInteraction.coins, true);
        e = Flurry.Instance.events.Last();
        Assert.Equal("checkpointInteraction", e.name);
        // The level name is expected to be Jungle1 here too. The boolean is sent in its ToString
        // form, "True".
        Assert.Equal(new[] { "Jungle1", "coins", "True" }, new[] { e.parameters["levelName"], e.parameters["interactionType"], e.parameters["enoughCoins"] });
    }

    [Fact]
    public void PressedButtonLook()
    {
        var go = new GameObject("Button");
        go.AddComponent<RectTransform>();
        var selectable = go.AddComponent<Button>();
        var button = go.AddComponent<CustomButton>();
        var label = new GameObject("Label").AddComponent<RectTransform>();
        label.SetParent(go.transform);
        Step();
        button.OnPointerDown(null);
        button.OnPointerDown(null);
        // Two presses still give -5, not -10, so the offset is set rather than added each time.
        Assert.Equal(-5, label.anchoredPosition.y);
        button.OnPointerExit(null);
        // Leaving while held lifts the label. Entering again while still held lowers it, and
        // release resets it.
        Assert.Equal(0, label.anchoredPosition.y);
        button.OnPointerEnter(null);
        Assert.Equal(-5, label.anchoredPosition.y);
        button.OnPointerUp(null);
        Assert.Equal(0, label.anchoredPosition.y);
        selectable.interactable = false;
        button.OnPointerDown(null);
        // While the Selectable is not interactable, a press leaves the label where it is.
        Assert.Equal(0, label.anchoredPosition.y);
    }

    [Fact]
    public void TouchMarker()
    {
        var input = new GameObject("Input").AddComponent<GameInput>();
        var root = new GameObject("Indicator");
        // TouchIndicator is added while the root is inactive. It only wakes when the root is
        // activated, after the marker child already exists.
        root.SetActive(false);
        root.AddComponent<RectTransform>();
        var marker = new GameObject("Marker");
        var markerRect = marker.AddComponent<RectTransform>();
        markerRect.SetParent(root.transform);
        var animator = marker.AddComponent<Animator>();
        var image = marker.AddComponent<Image>();
        root.AddComponent<TouchIndicator>();
        root.SetActive(true);

        Input.mousePosition = new Vector3(40, 60);
        input.PointerDown();
        Step();
        Assert.True(marker.activeSelf);
        Assert.True(animator.GetBool("Show"));
        // The marker's anchored position equals the pointer position, 40 and 60, with no scaling
        // applied.
        Assert.Equal(new Vector2(40, 60), markerRect.anchoredPosition);
        input.PointerUp();
        Step(2);
        Assert.False(animator.GetBool("Show"));
        // Release only clears Show. The marker stays active until the animator reports the Exit
        // state.
        Assert.True(marker.activeSelf);
        animator.SetState("Exit", 1);
        Step(2);
        Assert.False(marker.activeSelf);

        Input.SetKey(KeyCode.M, true);
        Step();
        // Holding M turns off the marker image.
        Assert.False(image.enabled);
    }

    [Fact]
    public void SplashToNextScene()
    {
        Engine.AddScene("Next", () => new GameObject("Next scene"));
        new GameObject("Splash").AddComponent<NextSceneLoader>().sceneToLoad = "Next";
        // A click after 15 steps is ignored. A click 20 steps later, 38 steps in, loads the next
        // scene within 3 steps and removes the splash.
        Step(15);
        Input.Click(0);
        Step(3);
        Assert.Null(GameObject.Find("Next scene"));
        Step(20);
        Input.Click(0);
        Step(3);
        Assert.NotNull(GameObject.Find("Next scene"));
        Assert.Null(GameObject.Find("Splash"));

        // Reset clears the engine so that the second run starts from a fresh splash.
        Engine.Reset();
        new GameObject("Splash").AddComponent<NextSceneLoader>().sceneToLoad = "Next";
        Step(85);
        // With no click, the scene is not loaded by 85 steps but is loaded by 95.
        Assert.Null(GameObject.Find("Next scene"));
        Step(10);
        Assert.NotNull(GameObject.Find("Next scene"));
    }

    [Fact]
    public void HitStop()
    {
        new GameObject("Drop").AddComponent<FrameDrop>();
        FrameDrop.Instance.Drop(0.05f);
        Assert.Equal(0.001f, Time.timeScale);
        int frames = 0;
        // The cap of 100 stops the loop if the time scale never returns to 1.
        while (Time.timeScale != 1 && frames < 100)
        {
            Engine.Step(0.01f);
            frames++;
        }
        // Recovery takes 5–8 steps of 0.01 s, which is 0.05–0.08 s and brackets the 0.05
        // requested. The wait therefore runs on unscaled time. At a scale of 0.001 it would take
        // about 5000 steps.
        Assert.InRange(frames, 5, 8);
    }

    [Fact]
    public void IdleAndFleeCreature()
    {
        var creature = Thing("Creature", 0, 0).AddComponent<IdleFleeSteering>();
        Step(60);
        // Left alone for 60 steps, the creature stays within 0.5 of where it started.
        Assert.True(creature.transform.position.magnitude < 0.5f);
        GameObject chaser = Thing("Chaser", 1, 0);
        chaser.tag = "Player";
        chaser.AddComponent<CircleCollider2D>().radius = 0.2f;
        var body = creature.GetComponent<Rigidbody2D>();
        float fastest = 0;
        for (int i = 0; i < 20; i++)
        {
            Step();
            fastest = Mathf.Max(fastest, body.velocity.magnitude);
        }
        // A Player one unit to its right drives it left past x = -0.5, at a peak speed above 2.
        Assert.True(creature.transform.position.x < -0.5f);
        Assert.True(fastest > 2);

        // Seeking again once it has gone: never faster than the seek speed.
        chaser.transform.position = new Vector3(50, 0);
        // Two steps let it switch back from fleeing before speeds are checked. The 1.001 allows
        // for float error on a speed of 1.
        Step(2);
        for (int i = 0; i < 60; i++)
        {
            Step();
            Assert.True(body.velocity.magnitude <= 1.001f);
        }
    }

    [Fact]
    public void TextSpawnBenchmark()
    {
        new GameObject("Benchmark").AddComponent<Benchmark03>().NumberOfNPC = 3;
        var legacy = new GameObject("Legacy").AddComponent<Benchmark03>();
        legacy.SpawnType = 1;
        legacy.NumberOfNPC = 2;
        legacy.TheFont = new Font { material = new Material() };
        Step();
        var texts = Engine.objects.SelectMany(g => g.components).ToList();
        // The default spawn type makes TextMeshPro objects and type 1 makes TextMesh objects using
        // TheFont. Each count equals its NumberOfNPC.
        Assert.Equal(3, texts.OfType<TextMeshPro>().Count(t => t.text == "@"));
        Assert.Equal(2, texts.OfType<TextMesh>().Count(t => t.text == "@" && t.font == legacy.TheFont));
    }

    [Fact]
    public void PersistentCoinCounter()
    {
        var first = new GameObject("Stats").AddComponent<GameStats>();
        var second = new GameObject("Stats").AddComponent<GameStats>();
        // This uses Unity's overloaded equality, so a second GameStats that has been destroyed
        // compares equal to null.
        Assert.True(second == null);
        var totals = new List<int>();
        GameStats.e_collectableCountUpdate += totals.Add;
        first.AddCollectableCount(2);
        first.AddCollectableCount(3);
        // The event receives running totals, 2 then 5, not the amounts added.
        Assert.Equal(new[] { 2, 5 }, totals);
        Engine.AddScene("Other", () => { });
        SceneManager.LoadSceneAsync("Other");
        Step();
        // After another scene loads, the first instance is still alive and still the Instance.
        Assert.True(first && GameStats.Instance == first);
    }

    [Fact]
    public void SequenceHelpers()
    {
        var seen = new List<string>();
        new[] { "a", "b" }.Select(s => s).Each((s, i) => seen.Add(s + i));
        Assert.Equal(new[] { "a0", "b1" }, seen);
        // SelectEach passes each item's index to the selector. Here the items are ignored and 0 *
        // 2 and 1 * 2 are kept.
        Assert.Equal(new[] { 0, 2 }, new[] { 5, 6 }.SelectEach((x, i) => i * 2));
        // The shuffled result is sorted before comparing, which checks that every element survives
        // without depending on the random order.
        Assert.Equal(new[] { 1, 2, 3, 4 }, LinqExtensions.Shuffle(new[] { 1, 2, 3, 4 }).OrderBy(x => x));

        var row = new GameObject("Row");
        GameObject item = Thing("Item", 2, 3);
        item.transform.SetParent(row.transform);
        var prefab = item.AddComponent<SpriteRenderer>();
        SpriteRenderer[] copies = prefab.Clone(3, (r, i) => r.name = "Item " + i);
        // Clone returns the original as element 0. The copies share its parent and position, and
        // the callback names each by index.
        Assert.Same(prefab, copies[0]);
        Assert.Equal(row.transform, copies[2].transform.parent);
        Assert.Equal(new Vector3(2, 3), copies[2].transform.position);
        Assert.Equal("Item 2", copies[2].name);
    }

    [Fact]
    public void StatusCheck()
    {
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Success));
        // A stale success still counts as success.
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.SuccessWithStale));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.InternalError));
    }

    [Fact]
    public void DirectionRules()
    {
        // Applying Opposite in declaration order swaps each pair, so the rotations are opposites
        // of each other too.
        Assert.Equal(new[] { Direction.DOWN, Direction.UP, Direction.RIGHT, Direction.LEFT, Direction.ANTI_CLOCKWISE, Direction.CLOCKWISE },
            Enum.GetValues<Direction>().Select(DirectionUtility.Opposite));
        foreach (Direction d in new[] { Direction.UP, Direction.DOWN, Direction.LEFT, Direction.RIGHT })
        {
            Assert.Equal(d, DirectionUtility.VectorToDirection(DirectionUtility.DirectionToVector(d)));
            Assert.Equal(d, DirectionUtility.AngleToDirection(DirectionUtility.DirectionToAngle(d)));
            // Rotating Vector3.up by a direction's quaternion gives the same vector as
            // DirectionToVector.
            Assert.Equal(DirectionUtility.DirectionToVector(d), (Vector2)(DirectionUtility.DirectionToQuaternion(d) * Vector3.up));
            Assert.Equal(d, DirectionUtility.Rotate90AntiClockWise(DirectionUtility.Rotate90ClockWise(d)));
        }
        Assert.Equal(Direction.RIGHT, DirectionUtility.Rotate90ClockWise(Direction.UP));
        Assert.Equal(Direction.UP, DirectionUtility.AngleToDirection(45));
        // Angles turn anticlockwise from up. UP covers up to and including 45, just past 45 is
        // LEFT, and past 315 is UP again.
        Assert.Equal(Direction.LEFT, DirectionUtility.AngleToDirection(45.5f));
        Assert.Equal(Direction.UP, DirectionUtility.AngleToDirection(315.5f));
        // The diagonal (1, 1) resolves to UP.
        Assert.Equal(Direction.UP, DirectionUtility.VectorToDirection(new Vector2(1, 1)));
    }

    [Fact]
    public void GridSnapAndLanes()
    {
        var p = new GameObject("Player").AddComponent<Player>();
        p.transform.position = new Vector3(2.3f, -0.4f);
        p.SetDirection(Direction.UP);
        // Facing UP compares columns. The cases fit flooring: 2.3 and 2.9 fall in cell 2, while
        // 3.1 falls in cell 3.
        Assert.True(p.SameLane(new Vector3(2.9f, 5)));
        Assert.False(p.SameLane(new Vector3(3.1f, -0.4f)));
        p.SetDirection(Direction.RIGHT);
        // Facing RIGHT compares rows. Here -0.4 and -0.9 share cell -1, while 0.1 falls in cell 0.
        Assert.True(p.SameLane(new Vector3(-7, -0.9f)));
        Assert.False(p.SameLane(new Vector3(2.3f, 0.1f)));
        p.SetDirection(Direction.CLOCKWISE);
        // A rotation has no lane, so even the player's own position is not in it.
        Assert.False(p.SameLane(p.transform.position));
    }
}
