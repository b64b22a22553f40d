/*
 * Helpers that start a scene and step it frame by frame with fixed input, then read back what
 * happened. Boot must come first: it registers the scenes, seeds the random generator so every run
 * lays out alike, then starts the host. Frames and Press feed axis values and button names to
 * Host.Frame, and the lookups search the host's root objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one running scene, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's scenes as the example does, and plays frames as a player would.
/// </summary>
static class Play
{
    public static void Boot(string scene, int seed = 1)
    {
        Scenes.Register();
        Random.InitState(seed);
        Host.Boot(scene);
    }

    public static void Frames(int count, float horizontal = 0, float vertical = 0, params string[] pressed)
    {
        // The same axis values hold for every frame, but buttons go only to the first frame and
        // null after, so a press counts once rather than being held.
        var axes = new Dictionary<string, float> { ["Horizontal"] = horizontal, ["Vertical"] = vertical };
        for (int i = 0; i < count; i++)
        {
            Host.Frame(axes, i == 0 ? pressed : null);
        }
    }

    public static void Press(params string[] pressed) => Frames(1, 0, 0, pressed);

    /// <summary>
    /// Searches inactive children too, so hidden objects are still found; gives null when no name
    /// matches.
    /// </summary>
    public static GameObject Find(string name) => Host.Roots.SelectMany(root => root.GetComponentsInChildren<Transform>(true))
        .Select(t => t.gameObject).FirstOrDefault(go => go.name == name);

    public static GameObject Player => Find("Player");

    public static PlayerController Controller => Player.GetComponent<PlayerController>();

    public static BlockPhysicsBehaviour Block(string name) => Find(name).GetComponent<BlockPhysicsBehaviour>();

    public static void AssertAt(float x, float y, GameObject go)
    {
        // Both values are rounded to two decimal places before comparing, so small physics drift
        // still passes.
        Assert.Equal(x, go.transform.position.x, 2);
        Assert.Equal(y, go.transform.position.y, 2);
    }

    public static void PlacePlayer(float x, float y) => Player.GetComponent<Rigidbody2D>().position = new Vector2(x, y);
}
