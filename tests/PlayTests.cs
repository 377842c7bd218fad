/*
 * Plays the game scene through the engine's contacts to check touch input, walking, reaching and
 * swinging on a pole, bouncing, dying and respawning, coins, and each kind of block, tile and
 * door. Pieces missing from the level are built at runtime with Thing and Box, and most are placed
 * along y 0.5 to the right of the player's path. Most checks wait with StepUntil for a player
 * state such as Freeze, which follows both a bounce and a death, and then look at the result.
 * TouchControl alone works without the game scene.
 */
using System.Linq;
using System.Reflection;
using LANNEREL;
using UnityEngine;
using Xunit;

/// <summary>
/// Play on the example's game scene: each thing is met through the engine's contacts.
/// </summary>
public class PlayTests : GameTest
{
    [Fact]
    public void TouchControl()
    {
        // A bare GameInput is used in place of the scene's. Pausing hides a touch that is held
        // down, and SetNeedToLift keeps a drag from counting until the pointer is lifted and
        // pressed again.
        var input = new GameObject().AddComponent<GameInput>();
        input.PointerDown();
        Assert.True(input.Touching());
        input.PauseInput();
        Assert.False(input.Touching());
        input.UnPauseInput();
        input.SetNeedToLift();
        input.PointerDrag();
        Assert.False(input.Touching());
        input.PointerUp();
        input.PointerDown();
        Assert.True(input.Touching());

        input.PointerUp();
        // Holding the M key counts as a touch from the next step on, and releasing it ends the
        // touch one step later.
        Input.SetKey(KeyCode.M, true);
        Step();
        Assert.True(input.Touching());
        Input.SetKey(KeyCode.M, false);
        Step();
        Assert.False(input.Touching());
    }

    [Fact]
    public void Walking()
    {
        StartGame();
        // Started at x 0.8, the player walks up past y 4 at normal speed and ends within a tenth
        // of x 0.5 after 30 steps.
        player.transform.position = new Vector3(0.8f, 1.5f);
        Press();
        Step(30);
        Assert.Equal(Player.State.MovingForward, player.state);
        Assert.Equal(Direction.UP, player.direction);
        Assert.True(player.transform.position.y > 4);
        Assert.Equal(0.5f, player.transform.position.x, 1);
        Assert.Equal(player.SPEED_NORMAL, player.speed);
        // Reaching at nothing: half way.
        Assert.Equal(0.375f, player.right_hand.transform.localPosition.x, 3);
    }

    [Fact]
    public void ReachingAndSwinging()
    {
        StartGame();
        // Pressing makes the right hand grab the level's pole and the player swing clockwise. Five
        // steps later it is 0.5 from the pole's centre, the pole is active, and its sprite reads
        // "pole right".
        var pole = LevelLoader.instance.currentLevel.GetComponentInChildren<Pole>();
        var swap = pole.GetComponent<PoleSpriteSwap>();
        Press();
        StepUntil(() => player.state == Player.State.SwingingClockwise);
        Assert.True(player.right_hand.is_holding);
        Step(5);
        Assert.Equal(0.5f, Vector3.Distance(player.transform.position, pole.transform.position), 2);
        Assert.True(pole.IsActive());
        Assert.Equal("pole right", swap.renderer.sprite.name);

        // After letting go the player heads right and sits at y 9.5 five steps on; the sprite
        // returns to "pole" and the pole is no longer active.
        GameInput.Instance.PointerUp();
        StepUntil(() => player.state == Player.State.MovingForward);
        Assert.Equal(Direction.RIGHT, player.direction);
        Step(5);
        Assert.Equal(9.5f, player.transform.position.y, 1);
        Assert.Equal("pole", swap.renderer.sprite.name);
        Assert.False(pole.IsActive());

        Press();
        // Calling HandEnterPole with the left hand while the touch is held gives an anticlockwise
        // swing two steps later.
        player.HandEnterPole(pole, player.left_hand);
        Step(2);
        Assert.Equal(Player.State.SwingingAntiClockwise, player.state);
    }

    [Fact]
    public void Bouncing()
    {
        StartGame();
        int bounces = 0;
        Player.e_PlayerBounced += delegate () { bounces++; };
        // Heading right from (2.5, 8.5) hits something that bounces the player: it turns LEFT,
        // raises the event once and freezes, then moves on leftward within 12 steps.
        Walk(2.5f, 8.5f, Direction.RIGHT);
        StepUntil(() => player.state == Player.State.Freeze);
        Assert.Equal(Direction.LEFT, player.direction);
        Assert.Equal(1, bounces);

        Step(12);
        Assert.Equal(Player.State.MovingForward, player.state);
        Assert.Equal(Direction.LEFT, player.direction);
    }

    [Fact]
    public void DyingAndRespawning()
    {
        StartGame();
        int restarts = 0;
        LevelLoader.e_RestartLevel += delegate () { restarts++; };
        // Heading left from (-1.5, 8.5) ends in a death. While dead the player's circle collider
        // is a trigger, and it respawns at (0.5, 1.5) with one restart event.
        Walk(-1.5f, 8.5f, Direction.LEFT);
        StepUntil(() => player.state == Player.State.Freeze);
        Assert.Equal(1, GameData.instance.deaths);
        Assert.True(player.GetComponent<CircleCollider2D>().isTrigger);

        StepUntil(() => player.state == Player.State.WaitingForInput, 30);
        Assert.Equal(new Vector3(0.5f, 1.5f), player.transform.position);
        Assert.Equal(1, restarts);

        // A spiked edge facing the player kills it before the block behind can bounce it.
        GameObject block = Thing("Block", 24.5f, 0.5f);
        Box(block, false);
        block.AddComponent<Block>();
        GameObject spikes = Thing("Spikes", 24f, 0.5f);
        // The spikes at x 24 sit on the left face of the block at 24.5 and face left, toward the
        // player coming from 21.5.
        Box(spikes, true, 0.4f);
        spikes.AddComponent<SpikeyEdge>().direction = Direction.LEFT;
        Walk(21.5f, 0.5f, Direction.RIGHT);
        StepUntil(() => GameData.instance.deaths == 2);

        // The death effect: a fresh copy each death, which brings the player back when it ends.
        StepUntil(() => player.state == Player.State.WaitingForInput, 30);
        // The explosion copy appears and the player is parked at x -1000 while it plays. Once the
        // player is back at (0.5, 1.5), the copy is gone one step later.
        player.GetComponentInChildren<Animator>().AddEvent("Death", "None", 0);
        var effect = new GameObject("Explosion");
        effect.AddComponent<PlayerExplosion>();
        player.deathExplosion = Engine.Prefab(effect).GetComponent<PlayerExplosion>();
        player.Kill();
        StepUntil(() => player.state == Player.State.Freeze);
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        Assert.Equal(-1000, player.transform.position.x);
        StepUntil(() => player.state == Player.State.WaitingForInput, 45);
        Assert.Equal(new Vector3(0.5f, 1.5f), player.transform.position);
        Step();
        Assert.Null(GameObject.Find("Explosion(Clone)"));

        // Killed on a pole: back on the checkpoint, the player lets go and still waits.
        Box(Thing("Danger", 1.5f, 9), false, 0.2f, 0.2f).gameObject.AddComponent<Danger>();
        Walk(0.5f, 2, Direction.UP);
        StepUntil(() => GameData.instance.deaths == 4);
        Assert.True(player.right_hand.is_holding);
        GameInput.Instance.PointerUp();
        StepUntil(() => player.state == Player.State.WaitingForInput, 45);
        Step(10);
        Assert.Equal(Player.State.WaitingForInput, player.state);
        Assert.False(player.right_hand.is_holding);
    }

    [Fact]
    public void Collectables()
    {
        StartGame();
        int allCollected = 0;
        GameData.e_collectedAll += delegate (string id) { allCollected++; };
        // The level's one coin is taken on the first walk up. Jungle1's collectables read a single
        // true, and both the all-collected event and the analytics event naming the level occur.
        var coin = LevelLoader.instance.currentLevel.GetComponentInChildren<Collectable>();
        Press();
        StepUntil(() => GameData.instance.GetCollectableCount() == 1);
        Assert.False(coin.gameObject.activeSelf);
        Assert.Equal(new[] { true }, GameData.instance.GetCollectables("Jungle1"));
        Assert.Equal(1, allCollected);
        Assert.Contains(Analytics.Flurry.Instance.events, e => e.name == "allCoinsCollected" && e.parameters["levelName"] == "Jungle1");

        // Updating with the same all-true array does not raise the all-collected event a second
        // time.
        GameData.instance.UpdateCollectables("Jungle1", new[] { true });
        Assert.Equal(1, allCollected);
    }

    [Fact]
    public void PushBlocks()
    {
        StartGame();
        // After the player bounces off it, the push block moves one unit, from 22.5 to 23.5.
        GameObject go = Thing("Push", 22.5f, 0.5f);
        Box(go, false);
        go.AddComponent<PushBlock>();
        Walk(20.5f, 0.5f, Direction.RIGHT);
        StepUntil(() => player.state == Player.State.Freeze);
        Assert.Equal(Direction.LEFT, player.direction);
        Step(60);
        Assert.Equal(new Vector3(23.5f, 0.5f), go.transform.position);

        // A wall tagged BLOCK at 24.5 stops a second push, and RestartLevel puts the block back at
        // 22.5 at once.
        Thing("Wall", 24.5f, 0.5f).tag = "BLOCK";
        GameObject.Find("Wall").AddComponent<CircleCollider2D>();
        Walk(21.5f, 0.5f, Direction.RIGHT);
        StepUntil(() => player.state == Player.State.Freeze);
        Step(60);
        Assert.Equal(new Vector3(23.5f, 0.5f), go.transform.position);

        LevelLoader.instance.RestartLevel();
        Assert.Equal(new Vector3(22.5f, 0.5f), go.transform.position);
    }

    [Fact]
    public void CrumblingBlocks()
    {
        StartGame();
        // A hit sets the animator's Crumble flag and disables the box; RestartLevel restores both
        // without a step.
        GameObject go = Thing("Crumbling", 22.5f, 0.5f);
        BoxCollider2D box = Box(go, false);
        var animator = go.AddComponent<Animator>();
        go.AddComponent<CrumblingBlock>();
        Walk(20.5f, 0.5f, Direction.RIGHT);
        StepUntil(() => player.state == Player.State.Freeze);
        Assert.True(animator.GetBool("Crumble"));
        Assert.False(box.enabled);

        LevelLoader.instance.RestartLevel();
        Assert.True(box.enabled);
        Assert.False(animator.GetBool("Crumble"));
    }

    [Fact]
    public void StickyEdges()
    {
        StartGame();
        // While stuck, the player is parented to the sticky wall, so Unity moves it with the wall.
        // A lift and a new press send it left and clear the parent.
        StickyEdge sticky = StickyWall();
        Walk(21.5f, 0.5f, Direction.RIGHT);
        StepUntil(() => player.state == Player.State.StickingToWall);
        Step(2);
        Assert.Equal(sticky.transform, player.transform.parent);
        Assert.True(sticky.IsActive());

        GameInput.Instance.PointerUp();
        Step();
        Press();
        Step(3);
        Assert.Equal(Player.State.MovingForward, player.state);
        Assert.Equal(Direction.LEFT, player.direction);
        Assert.Null(player.transform.parent);
        Assert.False(sticky.IsActive());
    }

    [Fact]
    public void BoostTiles()
    {
        StartGame();
        // Three steps after starting at 19.5 the speed is still normal; crossing the tile at 22.5
        // raises it within 20 steps. SPEED_MAX is pinned to 1.8.
        GameObject tile = Thing("Boost", 22.5f, 0.5f);
        Box(tile, true);
        tile.AddComponent<BoostTile>();
        Walk(19.5f, 0.5f, Direction.RIGHT);
        Step(3);
        Assert.Equal(player.SPEED_NORMAL, player.speed);
        StepUntil(() => player.speed > player.SPEED_NORMAL, 20);
        Assert.Equal(1.8f, player.SPEED_MAX);
    }

    [Fact]
    public void Barrels()
    {
        StartGame();
        GameObject barrel = Thing("Barrel", 23.5f, 0.5f);
        Box(barrel, true);
        barrel.AddComponent<RotatingBlock>();
        // The barrel's instructions are LEFT then UP. Coming from the left, the player leaves
        // upward, centred on x 23.5, with the barrel's rotation unchanged, and is above y 1.5 ten
        // steps later.
        barrel.AddComponent<BarrelBlock>().moveInstructions = new[] { Direction.LEFT, Direction.UP };
        Walk(20.5f, 0.5f, Direction.RIGHT);
        StepUntil(() => player.direction == Direction.UP, 60);
        Assert.Equal(Quaternion.identity, barrel.transform.rotation);
        Assert.Equal(23.5f, player.transform.position.x, 3);
        Step(10);
        Assert.Equal(Player.State.MovingForward, player.state);
        Assert.True(player.transform.position.y > 1.5f);

        // Any other side is a wall.
        GameObject other = Thing("Barrel", 23.5f, 4.5f);
        Box(other, true);
        other.AddComponent<RotatingBlock>();
        other.AddComponent<BarrelBlock>().moveInstructions = new[] { Direction.LEFT, Direction.UP };
        Walk(25.5f, 4.5f, Direction.LEFT);
        StepUntil(() => player.state == Player.State.Freeze);
        Assert.Equal(Direction.RIGHT, player.direction);
    }

    [Fact]
    public void OneWayDoors()
    {
        StartGame();
        int bounces = 0;
        Player.e_PlayerBounced += delegate () { bounces++; };
        // The door is turned 90 degrees. Coming from the right, the player passes through with no
        // bounce and the animator's Open flag set; coming from the left bounces it, and it heads
        // left back past x 21.
        GameObject door = Thing("Door", 23.5f, 0.5f);
        door.transform.rotation = Quaternion.AngleAxis(90, Vector3.forward);
        Box(door, true);
        var animator = door.AddComponent<Animator>();
        door.AddComponent<OneWayDoor>();

        Walk(26.5f, 0.5f, Direction.LEFT);
        StepUntil(() => player.transform.position.x < 21.5f, 60);
        Assert.Equal(0, bounces);
        Assert.True(animator.GetBool("Open"));

        Walk(20.5f, 0.5f, Direction.RIGHT);
        StepUntil(() => bounces > 0, 30);
        Assert.Equal(Direction.LEFT, player.direction);
        StepUntil(() => player.transform.position.x < 21f, 60);
    }

    [Fact]
    public void ParticlesAndWinTrigger()
    {
        StartGame();
        var win = new GameObject("Win particles").AddComponent<ParticleSystem>();
        // Particles' private winParticles field is replaced by reflection with a test system so
        // its playing state can be read. Taking the coin plays a cloned coin effect at (0.5, 4.5).
        typeof(Particles).GetField("winParticles", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Particles.Instance, win);
        Press();
        StepUntil(() => GameData.instance.GetCollectableCount() == 1);
        var coin = GameObject.Find("Coin particles(Clone)").GetComponent<ParticleSystem>();
        Assert.True(coin.isPlaying);
        Assert.Equal(new Vector3(0.5f, 4.5f), coin.transform.position);

        // The win trigger at 22.5 plays the Confetti sound and the win particles. Hitting the
        // block at 24.5 then plays block particles at x 24, on the block's left face.
        GameObject trigger = Thing("Win", 22.5f, 0.5f);
        Box(trigger, true);
        trigger.AddComponent<WinParticleTrigger>();
        Box(Thing("Block", 24.5f, 0.5f), false).gameObject.AddComponent<Block>();
        Walk(20.5f, 0.5f, Direction.RIGHT);
        StepUntil(() => SoundManager.instance.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name == "Confetti"), 30);
        Assert.True(win.isPlaying);
        StepUntil(() => player.state == Player.State.Freeze);
        var block = GameObject.Find("Block particles(Clone)").GetComponent<ParticleSystem>();
        Assert.True(block.isPlaying);
        Assert.Equal(24f, block.transform.position.x, 3);
    }
}
