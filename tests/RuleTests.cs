/*
 * Each test checks one game rule against a freshly booted scene. Most run frames so the level
 * settles, place the player directly, and step more frames with chosen input. They then read the
 * player controller, block components or scene objects.
 */
using System.Linq;
using Ufo = UnknownFlyingObjectControllerManagerScriptBehavior;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on. Seed 1 lays out the level as JobTests says.
/// </summary>
public class RuleTests
{
    [Fact]
    public void CreateBlockCentresItsCellsAndARandomShapeGivesItsName()
    {
        Play.Boot("Start Menu");

        // The 3-wide, 2-tall T is centred on its cells. The middle column sits at 0 and the outer
        // ones at -1 and 1. Row y0 sits at 0.5 and row y1 at -0.5.
        var t = Shape.CreateBlock(new Sprite(), Shape.ShapeT, "T");
        Assert.Equal("T", t.name);
        Assert.Equal(new[] { "x0:y0 -1 0.5", "x1:y0 0 0.5", "x2:y0 1 0.5", "x1:y1 0 -0.5" },
            t.GetComponentsInChildren<BlockStepController>().Select(c => $"{c.gameObject.name} {c.transform.localPosition.x} {c.transform.localPosition.y}"));
        // Every cell carries a 1 by 1 collider.
        Assert.All(t.GetComponentsInChildren<BlockStepController>(), c => Assert.Equal(Vector2.one, (Vector2)c.GetComponent<BoxCollider2D>().bounds.size));
        // With no name given the block is called Block. The J's x values of ±0.5 and y values of
        // 1, 0 and -1 show a 2-wide, 3-tall shape centred the same way.
        var j = Shape.CreateBlock(new Sprite(), Shape.ShapeJ);
        Assert.Equal("Block", j.name);
        Assert.Equal(new[] { 0.5f, 0.5f, -0.5f, 0.5f }, j.GetComponentsInChildren<BlockStepController>().Select(c => c.transform.localPosition.x));
        Assert.Equal(new[] { 1f, 0, -1, -1 }, j.GetComponentsInChildren<BlockStepController>().Select(c => c.transform.localPosition.y));

        // With no shape given, a random named shape is chosen and its name replaces the one
        // passed.
        var random = Shape.CreateBlock(new Sprite(), name: "Mine");
        Assert.Contains(random.name, Shape.NamedShapes.Select(s => s.Item1));
    }

    [Fact]
    public void AFallingBlockSnapsToTheNearestHalfUnit()
    {
        Play.Boot("Start Menu");
        var up = Shape.CreateBlock(new Sprite(), Shape.ShapeO);
        up.transform.position = new Vector3(1.3f, 10);
        var down = Shape.CreateBlock(new Sprite(), Shape.ShapeO);
        down.transform.position = new Vector3(4.2f, 10);

        // After one frame, 1.3 snaps up to 1.5 and 4.2 snaps down to 4.
        Play.Frames(1);
        Assert.Equal(1.5f, up.transform.position.x);
        Assert.Equal(4f, down.transform.position.x);
    }

    [Fact]
    public void AnOccupiedBlockCannotBePickedUpNorAnOverlappingOneDropped()
    {
        Play.Boot("Game");
        // 200 frames let the seeded level settle before the player is moved.
        Play.Frames(200);

        Play.PlacePlayer(-3, 3.5f);
        Play.Frames(1);
        // The block in reach here is occupied, so nothing is picked up.
        Play.Press("Fire1");
        Assert.Null(Play.Controller._heldBlock);
        Play.PlacePlayer(-4, 5.5f);
        Play.Frames(1);
        Play.Press("Fire1");
        Assert.Equal(Play.Block("ShapeS"), Play.Controller._heldBlock);

        Play.PlacePlayer(-10, -1);
        Play.Frames(2);
        // At this spot the held block overlaps, so pressing again keeps it parented to the player.
        Assert.True(Play.Controller._heldBlock.CoreIsOverlapping);
        Play.Press("Fire1");
        Assert.Equal(Play.Player.transform, Play.Block("ShapeS").transform.parent);
        Play.PlacePlayer(-13, -1);
        Play.Frames(2);
        // Three units further left the drop succeeds and the hold clears.
        Play.Press("Fire1");
        Assert.Null(Play.Controller._heldBlock);
    }

    [Fact]
    public void AJumpIsAllowedForATenthOfASecondAfterLeavingTheGround()
    {
        Play.Boot("Game");
        Play.Frames(50);
        Assert.True(Play.Controller.CanJump);

        Play.PlacePlayer(-22, 5);
        // The player now hangs in the air: a jump is still allowed after 3 frames and refused
        // after 6.
        Play.Frames(3);
        Assert.True(Play.Controller.CanJump);
        Play.Frames(3);
        Assert.False(Play.Controller.CanJump);
    }

    [Fact]
    public void OnTheGroundOnlyUpStartsAClimbButInTheAirDownDoesToo()
    {
        Play.Boot("Game");
        Play.Frames(200);
        Play.PlacePlayer(-10, -1);
        Play.Frames(10);

        // On the ground, holding down for 50 frames does not move the player.
        Play.Frames(50, vertical: -1);
        Play.AssertAt(-10, -1, Play.Player);

        Play.PlacePlayer(-10, 1);
        Play.Frames(21, vertical: -1);
        // In the air the same input climbs down: y is 1 − 0.85 × 0.4 = 0.66.
        Play.AssertAt(-10, 1 - 0.85f * 0.4f, Play.Player);
    }

    [Fact]
    public void ATriggerNotTaggedBellIsNoWin()
    {
        Play.Boot("Game");
        // With the tag removed the bell's trigger no longer counts, so the victory screen stays
        // inactive.
        Play.Find("Bell").tag = "Untagged";
        Play.PlacePlayer(-19, 5);
        Play.Frames(2);

        Assert.False(Play.Find("Victory Screen").activeSelf);
    }

    [Fact]
    public void WithNoFreeBlockTheUfoSpawnerWaitsAWholeIntervalAgain()
    {
        Play.Boot("Game");
        foreach (var block in Object.FindObjectsOfType<BlockPhysicsBehaviour>())
        {
            Object.Destroy(block.gameObject);
        }
        // With every block destroyed, 1300 frames pass without a UFO.
        Play.Frames(1300);
        Assert.Empty(Object.FindObjectsOfType<Ufo>());

        Shape.CreateBlock(new Sprite(), Shape.ShapeO).transform.position = new Vector3(0, -1);
        // A new block does not bring a UFO at once: the spawner waits a full interval, which ends
        // within the next 1250 frames.
        Play.Frames(100);
        Assert.Empty(Object.FindObjectsOfType<Ufo>());
        Play.Frames(1250);
        Assert.Single(Object.FindObjectsOfType<Ufo>());
    }
}
