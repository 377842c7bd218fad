/*
 * Builds in code the scene contents and level prefabs that a host would otherwise load. Register
 * passes the "Splash" and "Game" builders to Engine.AddScene, and stores one prefab per level of
 * every world in Resources under the level's own name. BuildSplash leaves a loader that moves on
 * to "Game". BuildGame creates the camera, input, player, sound, particles and ad manager, and
 * then the UI. Part and Collider are the shared helpers: Part parents a child at a local position,
 * and Collider attaches a sized box.
 */
using System.Linq;
using Google2u;
using LANNEREL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: the objects that the splash and game scenes and the level prefabs would hold.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.AddScene("Splash", BuildSplash);
        Engine.AddScene("Game", BuildGame);
        foreach (WorldDefinition world in WorldDefinition.GetAllDefinitions())
        {
            foreach (string level in world.levels)
            {
                // Only a world's last level gets the end trigger. Resources.Add overwrites by
                // path, so a name listed in two worlds keeps whichever build ran later.
                Resources.Add(level, BuildLevel(level, level == world.levels.Last()));
            }
        }
    }

    public static void BuildSplash()
    {
        // This string has to match the scene name registered above.
        new GameObject("Splash").AddComponent<NextSceneLoader>().sceneToLoad = "Game";
    }

    public static void BuildGame()
    {
        var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<ImageEffect>();
        cameraObject.AddComponent<GameCamera>().backgroundSprite = Part(cameraObject, "Background", 0, 0).AddComponent<SpriteRenderer>();

        new GameObject("Input").AddComponent<GameInput>();

        var playerObject = new GameObject("Player") { tag = "Player" };
        playerObject.AddComponent<CircleCollider2D>().radius = 0.4f;
        // A gravity scale of 0 keeps gravity from pulling the player.
        playerObject.AddComponent<Rigidbody2D>().gravityScale = 0;
        var player = playerObject.AddComponent<Player>();
        player.right_hand = BuildHand(playerObject, "Right hand", Vector3.right);
        player.left_hand = BuildHand(playerObject, "Left hand", Vector3.left);
        GameObject body = Part(playerObject, "Body", 0, 0);
        var animator = body.AddComponent<Animator>();
        // Setting a trigger makes its message reach the Body object after the delay. For example,
        // Bounce sends BounceFinish 0.3 s later, which is why PlayerAnimEvents sits on this same
        // object.
        animator.AddEvent("Bounce", "BounceFinish", 0.3f);
        animator.AddEvent("Death", "DeathFinish", 0.5f);
        animator.AddEvent("Celebrate", "CelebrateEnd", 1f);
        body.AddComponent<PlayerAnimEvents>();

        var sound = new GameObject("Sound").AddComponent<SoundManager>();
        // The clip names are the strings that other code plays. For example, "Coin" is the coin's
        // collectionSFX and "Click" is each button's sound.
        sound.numberOfSources = 4;
        sound.clips = new[] { "Pole", "Sticky", "DoorSlide", "Confetti", "Coin", "Click" }
            .Select(n => new SoundManager.Clip { name = n, clip = new AudioClip { name = n } }).ToArray();

        var particles = new GameObject("Particles").AddComponent<Particles>();
        particles.blockParticlesPrefab = Engine.Prefab(new GameObject("Block particles"));
        particles.blockParticlesPrefab.AddComponent<ParticleSystem>();
        particles.collectableParticlesPrefab = Engine.Prefab(new GameObject("Coin particles"));
        particles.collectableParticlesPrefab.AddComponent<ParticleSystem>();

        new GameObject("YumiManager").AddComponent<YumiManager>();

        // Last, so that the objects it starts the game with have started.
        var uiObject = new GameObject("UI");
        var ui = uiObject.AddComponent<UI>();
        ui.gameScreen = Part(uiObject, "Game screen", 0, 0);
        ui.transitionScreen = Part(uiObject, "Transition", 0, 0);
        ui.endingScreen = Part(uiObject, "Ending screen", 0, 0);
        AddText(ui.endingScreen, Localisation.rowIds.EndingMessage);
        ui.checkpointPanel = Part(uiObject, "Checkpoint panel", 0, 0);
        // The order of the children matters. The description text is child 0, then Coins is 1,
        // Video is 2 and Close is 3, and Program.Play presses GetChild(2), which is Video.
        AddText(ui.checkpointPanel, Localisation.rowIds.CheckpointDescription);
        AddButton(ui.checkpointPanel, "Coins", ui.PayCoins);
        // AddButton returns the button object, so this label is nested under the Video button
        // instead of the panel.
        AddText(AddButton(ui.checkpointPanel, "Video", ui.WatchVideo), Localisation.rowIds.CheckpointVideo);
        AddButton(ui.checkpointPanel, "Close", ui.Dismiss);
        // These screens start hidden. UI.SetBaseState and HandleCheckpointEnter switch them on
        // later.
        ui.transitionScreen.SetActive(false);
        ui.endingScreen.SetActive(false);
        ui.checkpointPanel.SetActive(false);
    }

    static Hand BuildHand(GameObject player, string name, Vector3 reach)
    {
        GameObject handObject = Part(player, name, 0, 0);
        var collider = handObject.AddComponent<CircleCollider2D>();
        // The hand is a trigger circle of radius 0.2 at the player's centre. It reaches a pole of
        // radius 0.35 when the two centres are within 0.55.
        collider.isTrigger = true;
        collider.radius = 0.2f;
        var hand = handObject.AddComponent<Hand>();
        // The right hand stores Vector3.right and the left hand stores Vector3.left.
        hand.m_reach_direction = reach;
        return hand;
    }

    static GameObject AddButton(GameObject parent, string name, UnityEngine.Events.UnityAction answer)
    {
        GameObject buttonObject = Part(parent, name, 0, 0);
        buttonObject.AddComponent<ButtonSFX>().onClickSFX = "Click";
        buttonObject.GetComponent<Button>().onClick.AddListener(answer);
        return buttonObject;
    }

    static void AddText(GameObject parent, Localisation.rowIds key)
    {
        // The child object is named after the key's enum name.
        GameObject textObject = Part(parent, key.ToString(), 0, 0);
        textObject.AddComponent<TextMeshProUGUI>();
        textObject.AddComponent<LocalisedText>().Key = key;
    }

    /// <summary>
    /// A level 14 tall, climbed upwards: checkpoint, coin, a pole with a block to its right and a
    /// danger to its left, and the end in a world's last level.
    /// </summary>
    public static GameObject BuildLevel(string name, bool withEnd)
    {
        var root = new GameObject(name);
        root.SetActive(false);
        var level = root.AddComponent<Level>();
        level.entrance = Part(root, "Entrance", 0.5f, 0);
        level.exit = Part(root, "Exit", 0.5f, 14);

        // This trigger is 1.6 by 0.6 centred at (0.5, 1.5), so it spans x from -0.3 to 1.3 and y
        // from 1.2 to 1.8.
        GameObject checkPoint = Part(root, "CheckPoint", 0.5f, 1.5f);
        Collider(checkPoint, true, new Vector2(1.6f, 0.6f));
        level.checkPoint = checkPoint.AddComponent<CheckPoint>();
        Part(checkPoint, "Flag", 0, 0).AddComponent<Animator>();

        GameObject coin = Part(root, "Coin", 0.5f, 4.5f);
        Collider(coin, true, Vector2.one * 0.6f);
        coin.AddComponent<Collectable>().collectionSFX = "Coin";

        GameObject pole = Part(root, "Pole", 1, 9);
        // The tag is the upper-case string "POLE", so any lookup has to use exactly that spelling.
        pole.tag = "POLE";
        pole.layer = 7;
        var poleCollider = pole.AddComponent<CircleCollider2D>();
        poleCollider.isTrigger = true;
        poleCollider.radius = 0.35f;
        pole.AddComponent<Pole>();
        var swap = pole.AddComponent<PoleSpriteSwap>();
        swap.renderer = pole.AddComponent<SpriteRenderer>();
        swap.notHolding = new Sprite { name = "pole" };
        swap.up = new Sprite { name = "pole up" };
        swap.right = new Sprite { name = "pole right" };
        swap.down = new Sprite { name = "pole down" };
        swap.left = new Sprite { name = "pole left" };

        // The block is a solid 1 by 2 box at x 4.5, which is 3.5 right of the pole and spans x 4
        // to 5. The danger sits 4.5 to the left of the pole and spans x -4 to -3.
        Collider(Part(root, "Block", 4.5f, 9), false, new Vector2(1, 2)).gameObject.AddComponent<Block>();
        Collider(Part(root, "Danger", -3.5f, 9), false, new Vector2(1, 2)).gameObject.AddComponent<Danger>();

        if (withEnd)
        {
            GameObject end = Part(root, "End", 0.5f, 12.5f);
            // The end trigger is 3 wide at y 12.5, covering x from -1 to 2.
            Collider(end, true, new Vector2(3, 0.6f));
            end.AddComponent<SpriteRenderer>();
            end.AddComponent<EndLevel>();
        }
        return root;
    }

    public static GameObject Part(GameObject parent, string name, float x, float y)
    {
        var part = new GameObject(name);
        part.transform.SetParent(parent.transform);
        // The position is set after parenting, so x and y are relative to the parent and z is 0.
        part.transform.localPosition = new Vector3(x, y);
        return part;
    }

    static BoxCollider2D Collider(GameObject owner, bool trigger, Vector2 size)
    {
        // Collider returns the box itself, so callers reach its object through .gameObject.
        var box = owner.AddComponent<BoxCollider2D>();
        box.isTrigger = trigger;
        box.size = size;
        return box;
    }
}
