/*
 * Each test boots a scene through the Play helper, advances frames with axis input and buttons,
 * presses single keys, then checks positions, component states and Host's active scene. The
 * positions the level summary gives are what the player, ladder and UFO tests steer toward with
 * fixed frame counts and placements. Several tests first wait 200 frames so that the stacked
 * blocks have fallen and settled before the player acts. Float results from gravity and box sweeps
 * are compared to a number of decimal digits or with 0.01 margins.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game, each through the example's scenes. With seed 1 the level holds an O
/// block on the ground at x -17, a T block carrying an S block at x -4, and ladders at x -10, -4 and 3.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartMenuOpensAndClosesThePanelStartsTheGameAndQuits()
    {
        Play.Boot("Start Menu");
        var menu = Object.FindObjectsOfType<loadScene>().Single();

        menu.OpenPanel();
        Assert.True(menu._panel.activeSelf);
        menu.ClosePanel();
        Assert.False(menu._panel.activeSelf);

        menu.QuiteGame();
        Assert.True(Host.QuitRequested);

        menu.LoadGameScene("Game");
        // The load only takes effect once a frame has passed, so the scene is checked after one
        // frame.
        Play.Frames(1);
        Assert.Equal("Game", Host.ActiveScene);
        // The menu behaviour belonged to the old scene, which is destroyed, and a destroyed object
        // converts to false.
        Assert.False(menu);
    }

    [Fact]
    public void EscapeGoesBackToTheStartMenu()
    {
        Play.Boot("Game");
        Play.Press("escape");
        Assert.Equal("Start Menu", Host.ActiveScene);
    }

    [Fact]
    public void TheLevelFillsWithBlocksAboveTheSpawnerAndLaddersWithTheirTriggers()
    {
        Play.Boot("Game");

        var blocks = Object.FindObjectsOfType<BlockPhysicsBehaviour>();
        var ladders = blocks.Where(b => b.gameObject.name.StartsWith("Ladder")).ToList();
        var shapes = Shape.NamedShapes.Select(s => s.Item1).ToList();
        // Assert.Equal compares in order, so this also requires the shape blocks to be found
        // bottom to top, each 4 above the last.
        Assert.Equal(new float[] { 12, 16, 20 }, blocks.Where(b => shapes.Contains(b.gameObject.name)).Select(b => b.transform.position.y));
        Assert.Equal(new float[] { 0, 4, 8 }, ladders.Select(l => l.transform.position.y));
        foreach (var ladder in ladders)
        {
            var trigger = ladder.GetComponentInChildren<Ladder>().trigger;
            Assert.True(trigger.isTrigger);
            Assert.Equal(new Vector2(1, 4), trigger.size);
            Assert.Equal(Shape.LadderLayer, trigger.gameObject.layer);
            // Each ladder is expected to carry exactly four step cells.
            Assert.Equal(4, ladder.GetComponentsInChildren<BlockStepController>().Length);
        }
    }

    [Fact]
    public void BlocksFallOnTheGridLandAndStopSlidingAndCoveredCellsCannotBeStepped()
    {
        Play.Boot("Game");
        Play.Frames(200);

        var cells = Object.FindObjectsOfType<BlockStepController>().Select(c => c.GetComponent<BoxCollider2D>()).ToList();
        foreach (var block in Object.FindObjectsOfType<BlockPhysicsBehaviour>())
        {
            // Doubling x and taking the remainder checks that x is a multiple of 0.5: -17 gives
            // -34 and remainder 0, while -16.25 gives -32.5 and remainder -0.5, which fails.
            Assert.Equal(0, block.transform.position.x * 2 % 1, 3);
            var own = cells.Where(c => c.attachedRigidbody.gameObject == block.gameObject).Select(c => c.bounds).ToList();
            var others = cells.Where(c => c.attachedRigidbody.gameObject != block.gameObject).Select(c => c.bounds).ToList();
            // No cell of this block may overlap a cell of another block both across and by more
            // than 0.01 in height, so blocks have not sunk into each other.
            Assert.DoesNotContain(own, box => others.Any(o => Across(o, box) && o.min.y < box.max.y - 0.01f && o.max.y > box.min.y + 0.01f));
            // At least one cell must rest either on the ground, with its bottom at -2, or on the
            // top of another block's cell.
            Assert.Contains(own, box => Mathf.Abs(box.min.y + 2) < 0.01f || others.Any(o => Across(o, box) && Mathf.Abs(o.max.y - box.min.y) < 0.01f));
        }
        foreach (var cell in cells)
        {
            var covered = cells.Any(c => Across(c.bounds, cell.bounds) && Mathf.Abs(c.bounds.min.y - cell.bounds.max.y) < 0.01f);
            // The cell's second box collider, index 1 after its own, must be enabled exactly when
            // no cell sits directly on top of it.
            Assert.Equal(!covered, cell.GetComponentsInChildren<BoxCollider2D>()[1].enabled);
        }

        // By the level layout, the T block carries the S block, so only the T counts as occupied.
        Assert.True(Play.Block("ShapeT").ObjectIsOccupied);
        Assert.False(Play.Block("ShapeS").ObjectIsOccupied);

        var body = Play.Block("ShapeS").GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(3, 0);
        Play.Frames(1);
        // One frame after the push, the horizontal speed is back to zero, so a landed block does
        // not keep sliding.
        Assert.Equal(0, body.velocity.x);
    }

    /// <summary>
    /// Both sides must overlap by more than 0.01, so boxes that only share a vertical edge are not
    /// across each other.
    /// </summary>
    static bool Across(Bounds a, Bounds b) => a.min.x < b.max.x - 0.01f && a.max.x > b.min.x + 0.01f;

    [Fact]
    public void ThePlayerWalksJumpsAndStandsOnABlock()
    {
        Play.Boot("Game");
        Play.Frames(200);
        var animator = Play.Player.GetComponentInChildren<Animator>();

        Play.Frames(25, horizontal: 1);
        Play.AssertAt(-19.6f, -1, Play.Player);
        // The animator's Stance is expected to be 1 while walking, 3 after the jump and 0 once
        // landed.
        Assert.Equal(1, animator.GetInteger("Stance"));
        Assert.True(Play.Controller._walkSmoke.particleCount > 0);

        Play.Frames(20, 1, 0, "Jump");
        Assert.Equal(3, animator.GetInteger("Stance"));
        Play.Frames(40);
        // After the jump, the player stands at height 1, on top of the O block that sits on the
        // ground at x -17.
        Play.AssertAt(-17.5f, 1, Play.Player);
        Assert.Equal(0, animator.GetInteger("Stance"));
    }

    [Fact]
    public void ThePlayerClimbsALadderAndStopsOnIt()
    {
        Play.Boot("Game");
        Play.Frames(200);
        Play.Frames(120, horizontal: 1);

        Play.Frames(100, vertical: 1);
        Play.Frames(1);
        var y = Play.Player.transform.position.y;
        // After climbing and one idle frame, the player is expected near height 0.7 on the ladder.
        Assert.Equal(0.7f, y, 2);
        Play.Frames(20);
        // Twenty frames without input leave the height unchanged, so the player holds on the
        // ladder instead of falling.
        Assert.Equal(y, Play.Player.transform.position.y, 3);
        Play.Frames(1, 0, 1, "Jump");
        Play.Frames(1, vertical: 1);
        // A jump followed by climbing up must lift the player by more than 0.1.
        Assert.True(Play.Player.transform.position.y > y + 0.1f);
        Play.Frames(150, vertical: 1);
        Assert.Equal(3, Play.Player.transform.position.y, 2);
    }

    [Fact]
    public void ThePlayerPicksUpTurnsAndDropsABlock()
    {
        Play.Boot("Game");
        Play.Frames(200);
        var block = Play.Block("ShapeO");

        Play.Frames(50, horizontal: 1);
        Play.Press("Fire1");
        Assert.Equal(block, Play.Controller._heldBlock);
        Assert.Equal(Play.Player.transform, block.transform.parent);
        // The held block is a child of the player and kinematic, which the physics step leaves out
        // of gravity.
        Assert.True(block.GetComponent<Rigidbody2D>().isKinematic);

        Play.Press("e");
        // Pressing e turns the held block by 90 degrees.
        Assert.Equal(90, block.transform.rotation.eulerAngles.z, 3);

        Play.Frames(30, horizontal: -1);
        Play.Press("Fire1");
        Play.Frames(20, horizontal: 1);
        Play.Frames(50);
        Assert.Null(block.transform.parent);
        // Once dropped, the block is unparented again and has fallen to x -20, y -1.
        Play.AssertAt(-20, -1, block.gameObject);
    }

    [Fact]
    public void AUfoBeamsUpAFreeBlockAndFliesOff()
    {
        Play.Boot("Game");
        Play.Frames(1250);

        var ufo = Object.FindObjectsOfType<UnknownFlyingObjectControllerManagerScriptBehavior>().Single();
        var target = ufo.target;
        // After 1250 frames a UFO is expected to have picked Ladder 0 as its target.
        Assert.Equal("Ladder 0", target.name);
        Play.Frames(200);
        Assert.True(target.transform.localScale.x < 1);
        Assert.True(target.transform.position.y > 0);
        // While beaming, the target shrinks and rises, and the beam stays at the UFO's position.
        Assert.Equal(ufo.transform.position, Play.Find("Beam").transform.position);

        Play.Frames(1000);
        // Both the target and the UFO are destroyed, and destroyed objects convert to false.
        Assert.False(target);
        Assert.False(ufo);
    }

    [Fact]
    public void AShotUfoExplodesAndItsBlockFallsBackWhole()
    {
        Play.Boot("Game");
        Play.Frames(1200);
        var ufo = Object.FindObjectsOfType<UnknownFlyingObjectControllerManagerScriptBehavior>().Single();
        var target = ufo.target;
        // The player is placed just beside the ladder at x -10, which is the UFO's target.
        Play.PlacePlayer(-10.65f, -1);
        Play.Frames(10);

        Play.Press("Fire2");
        Assert.False(ufo);
        Assert.True(Play.Find("Explosion(Clone)").GetComponent<ParticleSystem>().isPlaying);
        Play.Frames(150);
        Assert.Null(Play.Find("Explosion(Clone)"));
        Assert.Equal(Vector3.one, target.transform.localScale);
        // The target must come back whole, at full scale and on its old spot at x -10, y 0.
        Play.AssertAt(-10, 0, target);
    }

    [Fact]
    public void TouchingTheBellWinsAndLeadsBackToTheMenu()
    {
        Play.Boot("Game");
        Play.Frames(10);
        // Placing the player at this spot is expected to make it touch the bell.
        Play.PlacePlayer(-19, 5);
        Play.Frames(1);

        Assert.Equal("YOU DID IT!", Play.Find("Text").GetComponent<TextMeshProUGUI>().text);
        Play.Frames(249);
        Assert.Equal("Game", Host.ActiveScene);
        // The return to the menu happens on the 250th frame after the win, not before.
        Play.Frames(1);
        Assert.Equal("Start Menu", Host.ActiveScene);
    }

    [Fact]
    public void TheGameIsLostAfter120SecondsOrWhenTheBellGoesAway()
    {
        Play.Boot("Game");
        Play.Frames(6000);
        Assert.False(Play.Find("Victory Screen").activeSelf);
        // The 6000 frames count as the 120 seconds, one frame per 0.02 s, so Game Over shows only
        // on the frame after them.
        Play.Frames(1);
        Assert.Equal("Game Over", Play.Find("Text").GetComponent<TextMeshProUGUI>().text);

        // A second boot starts a fresh game within the same test, to check the other way of
        // losing.
        Play.Boot("Game");
        Object.Destroy(Play.Find("Bell"));
        Play.Frames(1);

        Assert.Equal("Game Over", Play.Find("Text").GetComponent<TextMeshProUGUI>().text);
        Play.Frames(250);
        Assert.Equal("Start Menu", Host.ActiveScene);
    }

    [Fact]
    public void TheSceneMovesAroundThePlayer()
    {
        Play.Boot("Game");
        Play.Frames(1);
        var watched = new[] { "Clock Dial", "Background", "Cloud A", "Far Hills", "Balloon" }.Select(Play.Find).ToList();
        var before = watched.Select(w => (w.transform.position, w.transform.rotation.eulerAngles.z)).ToList();

        Play.Frames(50, horizontal: 1);
        var after = watched.Select(w => (w.transform.position, w.transform.rotation.eulerAngles.z)).ToList();
        // Each watched object must have moved or turned while the player walked.
        Assert.All(before.Zip(after), pair => Assert.NotEqual(pair.First, pair.Second));
        // Far Hills shift by half a tenth of the player's distance from x -22: a player at x -12
        // gives 4 - 10 / 20 = 3.5.
        Assert.Equal(4 - (Play.Player.transform.position.x + 22) / 10 / 2, Play.Find("Far Hills").transform.localPosition.x, 3);
        Assert.Equal(1, Play.Find("Far Hills").transform.localPosition.y, 3);
    }
}
