/*
 * Builds extra level pieces at runtime with the Thing and Box helpers to check the camera, doors
 * and their buttons, rotating blocks and their sequences, moving paths, switch links and the
 * tutorial controller. Private state such as a sequence's current instruction, reversed flag or
 * active flag is read by name through Field, so renaming those fields breaks these tests. Every
 * test except MovingPaths starts the game first; MovingPaths steps the engine on bare objects
 * only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LANNEREL;
using UnityEngine;
using Xunit;

/// <summary>
/// The camera and the level's moving and switching parts.
/// </summary>
public class MechanismTests : GameTest
{
    [Fact]
    public void Camera()
    {
        StartGame();
        GameCamera cam = GameCamera.instance;
        Step(90);
        // After 90 steps the camera rests at (0.5, 3.5) with z held at -5; Near compares within
        // 0.01.
        var follow = new Vector3(0.5f, 3.5f, -5);
        Assert.Equal(follow, cam.transform.position, new Near(0.01f));

        // A rumble shakes the camera away from the follow position within 3 steps, and after 90
        // more it is back; a bump likewise settles to the same place.
        var rumble = Thing("Rumble", 0.5f, 3.5f).AddComponent<RumbleTrigger>();
        rumble.Rumble(0.3f);
        Step(3);
        Assert.NotEqual(follow, cam.transform.position, new Near(0.01f));
        Step(90);
        Assert.Equal(follow, cam.transform.position, new Near(0.01f));
        cam.Bump(Vector2.up);
        Step(90);
        Assert.Equal(follow, cam.transform.position, new Near(0.01f));

        // LookAtPosition brings the camera to exactly (3, 3, -5) within 120 steps, compared with
        // no tolerance.
        cam.LookAtPosition(new Vector3(3, 3));
        Step(120);
        Assert.Equal(new Vector3(3, 3, -5), cam.transform.position);

        // A zone the player enters holds the camera inside it.
        GameObject zoneObject = Thing("Zone", 10, 10);
        var zone = zoneObject.AddComponent<CameraZone>();
        // The zone at (10, 10) gets a 4 by 10 trigger box, and the player is put inside it at
        // (11.5, 10); once following resumes, the camera settles at (10.5, 11), not at the
        // player's own x of 11.5.
        zone.area = Box(zoneObject, true, 4, 10);
        player.transform.position = new Vector3(11.5f, 10);
        cam.FollowPlayer(player);
        Step(120);
        Assert.Equal(new Vector3(10.5f, 11, -5), cam.transform.position, new Near(0.01f));
    }

    [Fact]
    public void DoorsAndButtons()
    {
        StartGame();
        // The door's box starts solid. A block rests above a button facing down, and a wire
        // animator is linked to the button.
        GameObject doorObject = Thing("Door", 22.5f, 0.5f);
        BoxCollider2D doorBox = Box(doorObject, false);
        var door = doorObject.AddComponent<CrushBlock>();
        var wire = new GameObject("Wire").AddComponent<Animator>();
        GameObject block = Thing("Block", 20.5f, 4.5f);
        Box(block, false);
        block.AddComponent<Block>();
        GameObject buttonObject = Thing("Button", 20.5f, 4f);
        Box(buttonObject, true, 1, 0.4f);
        buttonObject.AddComponent<Animator>();
        var button = buttonObject.AddComponent<DoorButton>();
        button.direction = Direction.DOWN;
        button.door = door;
        button.connectionAnimators = new[] { wire };
        Step();
        Assert.False(doorBox.isTrigger);

        // Walking up at x 20.5 runs into the block and bounces the player down; the door opens and
        // its box becomes a trigger.
        Walk(20.5f, 2f, Direction.UP);
        StepUntil(() => door.open, 30);
        Assert.True(doorBox.isTrigger);
        Assert.Equal(Direction.DOWN, player.direction);

        // Closing on the player kills it.
        Step(10);
        // The player is placed in the doorway, and a second press closes the door on it: one
        // death, the box solid again, and the wire's speed 0.
        Walk(22.5f, 0.5f, Direction.UP);
        button.CollisionWithPlayer(player, Vector2.down);
        Assert.Equal(1, GameData.instance.deaths);
        Assert.False(doorBox.isTrigger);
        Assert.Equal(0, wire.speed);

        // A third press reopens the door and sets the wire's speed to 1; RestartLevel closes it
        // and stops the wire at once, with no step in between.
        button.CollisionWithPlayer(player, Vector2.down);
        Assert.True(door.open);
        Assert.Equal(1, wire.speed);
        LevelLoader.instance.RestartLevel();
        Assert.False(door.open);
        Assert.Equal(0, wire.speed);
    }

    [Fact]
    public void RotatingBlocks()
    {
        StartGame();
        int bounces = 0;
        Player.e_PlayerBounced += delegate () { bounces++; };
        // One block, with an edge facing left, runs a ping-pong sequence; a second block far off
        // at (30, 30) loops. Both get the moves UP, RIGHT, DOWN, each with duration 1.
        GameObject go = Thing("Rotating", 23.5f, 0.5f);
        Box(go, false);
        var block = go.AddComponent<RotatingBlock>();
        var edge = Thing("Edge", 23.5f, 0.5f).AddComponent<Edge>();
        edge.direction = Direction.LEFT;
        block.edges = new[] { edge };
        var pingPong = go.AddComponent<RotatingBlockSequence>();
        pingPong.pingPong = true;
        var loop = Thing("Looping", 30, 30).AddComponent<RotatingBlockSequence>();
        loop.gameObject.AddComponent<RotatingBlock>();
        foreach (var sequence in new[] { pingPong, loop })
        {
            sequence.moveInstructions = new[] { Direction.UP, Direction.RIGHT, Direction.DOWN }
                .Select(d => new RotatingBlockSequence.MoveInstruction { direction = d, duration = 1 }).ToArray();
        }

        // Not in the block's lane: no bounce.
        Walk(22.7f, 1.2f, Direction.RIGHT);
        Step(3);
        Assert.Equal(0, bounces);
        // Entering along y 0.5, in the block's lane, gives one bounce within 20 steps.
        Walk(22f, 0.5f, Direction.RIGHT);
        StepUntil(() => bounces == 1, 20);

        // Each list starts at instruction 0, and Record appends only on a change, so over 300
        // steps the lists hold the order in which the instructions ran.
        var pingPongOrder = new List<string> { "0" };
        var loopOrder = new List<string> { "0" };
        for (int i = 0; i < 300; i++)
        {
            Step();
            int before = pingPongOrder.Count;
            Record(pingPongOrder, pingPong);
            Record(loopOrder, loop);
            // At the moment the ping-pong list gains its third entry, "2", the block faces RIGHT
            // and its edge, set to LEFT above, now reports UP.
            if (before == 2 && pingPongOrder.Count == 3)
            {
                Assert.Equal(DirectionUtility.DirectionToQuaternion(Direction.RIGHT), go.transform.rotation);
                Assert.Equal(Direction.UP, edge.direction);
            }
        }
        // Ping-pong runs 0, 1, 2, then back through 1 and 0, then forward to 1; the loop runs 0,
        // 1, 2 and starts again at 0.
        Assert.Equal(new[] { "0", "1", "2", "1 back", "0", "1" }, pingPongOrder.Take(6));
        Assert.Equal(new[] { "0", "1", "2", "0", "1" }, loopOrder.Take(5));

        // A block placed in a level facing left keeps that facing when the level is loaded.
        var prefab = new GameObject("Facing left");
        // The template stays inactive so its private direction can be set by reflection before the
        // copy wakes; Unity runs a copy's Awake only when it is activated, and the rotation is
        // then checked against LEFT.
        prefab.SetActive(false);
        var facing = prefab.AddComponent<RotatingBlock>();
        typeof(RotatingBlock).GetField("direction", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(facing, Direction.LEFT);
        GameObject placed = Object.Instantiate(prefab);
        placed.SetActive(true);
        Assert.Equal(DirectionUtility.DirectionToQuaternion(Direction.LEFT), placed.transform.rotation);
    }

    static void Record(List<string> order, RotatingBlockSequence sequence)
    {
        // Labels a state from the private currentInstruction and reversed fields, for example 1
        // and true give "1 back", and appends it only when it differs from the last entry.
        string now = Field<int>(sequence, "currentInstruction") + (Field<bool>(sequence, "reversed") ? " back" : "");
        if (order.Last() != now)
        {
            order.Add(now);
        }
    }

    [Fact]
    public void MovingPaths()
    {
        // A ping-pong path and a looping one.
        var animators = new Animator[2];
        var stops = new[] { new List<Vector3>(), new List<Vector3>() };
        for (int p = 0; p < 2; p++)
        {
            GameObject go = Thing("Mover", 0, 0);
            animators[p] = go.AddComponent<Animator>();
            var path = go.AddComponent<MovePath>();
            // Each mover goes at speed 5 with a pause of 0.2 over three one-unit moves. A stop is
            // recorded whenever an animator's speed drops from 1 to 0 between two steps.
            path.moveSpeed = 5;
            path.pauseTime = 0.2f;
            path.pingPong = p == 0;
            path.animators = new[] { animators[p] };
            path.moveInstructions = new[] { Direction.RIGHT, Direction.UP, Direction.RIGHT }
                .Select(d => new MovePath.MoveInstruction { direction = d, distance = 1 }).ToArray();
        }
        for (int i = 0; i < 100; i++)
        {
            float[] speeds = animators.Select(a => a.speed).ToArray();
            Step();
            for (int p = 0; p < 2; p++)
            {
                if (speeds[p] == 1 && animators[p].speed == 0)
                {
                    stops[p].Add(animators[p].transform.position);
                }
            }
        }
        // Ping-pong retraces its moves: (1,0), (1,1), (2,1), back through (1,1) and (1,0) to the
        // start (0,0), then (1,0) again. The loop repeats its moves from where it ended, so after
        // (2,1) come (3,1) and (3,2).
        var pingPong = new[] { new Vector3(1, 0), new Vector3(1, 1), new Vector3(2, 1), new Vector3(1, 1), new Vector3(1, 0), new Vector3(0, 0), new Vector3(1, 0) };
        Assert.Equal(pingPong, stops[0].Take(7));
        var loop = new[] { new Vector3(1, 0), new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1), new Vector3(3, 2) };
        Assert.Equal(loop, stops[1].Take(5));
    }

    /// <summary>
    /// A rotating block's sequence run while the switch is active.
    /// </summary>
    static RotatingBlockSequence Linked(MonoBehaviour activator)
    {
        GameObject go = Thing("Rotating", 30, 30);
        go.AddComponent<RotatingBlock>();
        var sequence = go.AddComponent<RotatingBlockSequence>();
        sequence.moveInstructions = new[] { new RotatingBlockSequence.MoveInstruction { direction = Direction.UP, duration = 1 } };
        // The Activator links the switch to the sequence; the tests read the sequence's private
        // active flag to see whether the link is on.
        var link = new GameObject("Link").AddComponent<Activator>();
        link.activator = activator;
        link.activatable = sequence;
        return sequence;
    }

    [Fact]
    public void SwitchLinks()
    {
        StartGame();
        // The level's own pole and a sticky wall are each linked to a separate sequence, and
        // neither is active one step after the start.
        RotatingBlockSequence onPole = Linked(LevelLoader.instance.currentLevel.GetComponentInChildren<Pole>());
        RotatingBlockSequence onSticky = Linked(StickyWall());
        Step();
        Assert.False(Field<bool>(onPole, "active"));

        // Once the player swings on the pole, the sequence is active on the next step; after
        // letting go it is inactive as soon as the player moves on.
        Press();
        StepUntil(() => player.state == Player.State.SwingingClockwise);
        Step();
        Assert.True(Field<bool>(onPole, "active"));
        GameInput.Instance.PointerUp();
        StepUntil(() => player.state == Player.State.MovingForward);
        Step();
        Assert.False(Field<bool>(onPole, "active"));

        Assert.False(Field<bool>(onSticky, "active"));
        // Stuck to the sticky wall, its sequence turns active two steps later. Lifting, then
        // pressing again, sends the player forward, and one step after that the sequence is off.
        Walk(21.5f, 0.5f, Direction.RIGHT);
        StepUntil(() => player.state == Player.State.StickingToWall);
        Step(2);
        Assert.True(Field<bool>(onSticky, "active"));
        GameInput.Instance.PointerUp();
        Step();
        Press();
        StepUntil(() => player.state == Player.State.MovingForward, 10);
        Step();
        Assert.False(Field<bool>(onSticky, "active"));
    }

    /// <summary>
    /// A tutorial with two points on the way to the first pole.
    /// </summary>
    static TutorialController BuildTutorial(out GameObject[] points)
    {
        StartGame();
        // Both points sit at the origin, and the tutorial's trigger is placed at (0.5, 3.5), where
        // the first walk upward from the start meets it.
        points = new[] { Thing("Point 1", 0, 0), Thing("Point 2", 0, 0) };
        GameObject tutorialObject = Thing("Tutorial", 0.5f, 3.5f);
        Box(tutorialObject, true, 1, 0.4f);
        tutorialObject.AddComponent<Animator>();
        var tutorial = tutorialObject.AddComponent<TutorialController>();
        tutorial._points = points.ToList();
        tutorial._endObject = Thing("End", 0, 0);
        tutorial._holdObject = Thing("Hold", 0, 0);
        tutorial._letGoObject = Thing("Let go", 0, 0);
        Step();
        return tutorial;
    }

    [Fact]
    public void Tutorial()
    {
        GameObject[] points;
        TutorialController tutorial = BuildTutorial(out points);
        // Only the first point is shown at the start.
        Assert.False(points[1].activeSelf);

        // Once the tutorial has caught the player, lifting the finger leaves it standing still:
        // its position is the same 5 steps later.
        Press();
        StepUntil(() => tutorial._player != null, 60);
        GameInput.Instance.PointerUp();
        Step(2);
        Vector3 at = player.transform.position;
        Step(5);
        Assert.Equal(at, player.transform.position);
        // After swinging for 10 steps, letting go is refused while points remain: cantLetGo is set
        // and the clockwise swing goes on.
        Press();
        StepUntil(() => player.state == Player.State.SwingingClockwise, 60);
        Step(10);
        GameInput.Instance.PointerUp();
        Step(5);
        Assert.True(player.cantLetGo);
        Assert.Equal(Player.State.SwingingClockwise, player.state);

        // Unity's Destroy takes effect at the end of the frame, so two steps follow each call.
        // Clearing the first point shows the second; clearing that one too lifts cantLetGo and
        // shows the end object. After the player moves on, the hold prompt is visible and the
        // let-go prompt hidden.
        Object.Destroy(points[0]);
        Step(2);
        Assert.True(points[1].activeSelf);
        Object.Destroy(points[1]);
        Step(2);
        Assert.False(player.cantLetGo);
        Assert.True(tutorial._endObject.activeSelf);
        StepUntil(() => player.state == Player.State.MovingForward, 30);
        Step();
        Assert.True(tutorial._holdObject.activeSelf);
        Assert.False(tutorial._letGoObject.activeSelf);
    }

    [Fact]
    public void TutorialClearedBeforeThePole()
    {
        GameObject[] points;
        TutorialController tutorial = BuildTutorial(out points);
        // Both points are cleared before the pole is reached; after a 10-step swing and a lift,
        // the player must be moving forward again within 30 steps.
        Press();
        StepUntil(() => tutorial._player != null, 60);
        Object.Destroy(points[0]);
        Step(2);
        Object.Destroy(points[1]);
        StepUntil(() => player.state == Player.State.SwingingClockwise, 60);
        Step(10);
        GameInput.Instance.PointerUp();
        StepUntil(() => player.state == Player.State.MovingForward, 30);
    }
}
