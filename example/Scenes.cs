using System;
using TMPro;
using UnityEngine;

/// <summary>
/// The host's part of the two scenes that the game's code names: each is built from the game's own
/// classes, with the inspector values that its scripts read. Art is a plain 1 by 1 sprite.
/// </summary>
public static class Scenes
{
    public static void Register(Action<string> loaded = null)
    {
        Host.Scenes["Start Menu"] = () => { loaded?.Invoke("Start Menu"); StartMenu(); };
        Host.Scenes["Game"] = () => { loaded?.Invoke("Game"); Game(); };
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var made = new GameObject(name);
        made.transform.parent = parent ? parent.transform : null;
        made.transform.localPosition = new Vector3(x, y, z);
        return made;
    }

    static SpriteRenderer Drawn(GameObject on)
    {
        var spriteRenderer = on.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = new Sprite();
        return spriteRenderer;
    }

    static void StartMenu()
    {
        var menu = Make("Menu").AddComponent<loadScene>();
        menu._panel = Make("Panel", menu.gameObject);
        menu._panel.SetActive(false);
    }

    static void Game()
    {
        Make("Ground", null, -3, -3).AddComponent<BoxCollider2D>().size = new Vector2(50, 2);

        var player = Make("Player", null, -22, -1);
        player.layer = Shape.PlayerLayer;
        player.AddComponent<Rigidbody2D>().isKinematic = true;
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.8f);
        var controller = player.AddComponent<PlayerController>();
        controller._walkSmoke = Make("Walk Smoke", player, 0, -0.9f).AddComponent<ParticleSystem>();
        controller._walkSmoke.gameObject.AddComponent<ParticleSystemRenderer>();
        controller.muzzleFlash = Make("Muzzle Flash", player, 0.65f, 0.3f).AddComponent<ParticleSystem>();
        var look = Make("Look", player);
        Drawn(look);
        look.AddComponent<Animator>();
        look.AddComponent<AudioSource>();
        var camera = Make("Main Camera", player, 0, 0, -10);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        var canvas = Make("Canvas");
        var dial = new GameObject("Clock Dial", typeof(RectTransform));
        dial.transform.parent = canvas.transform;
        dial.AddComponent<ClockLogic>();
        var victoryScreen = Make("Victory Screen", canvas);
        Make("Text", victoryScreen).AddComponent<TextMeshProUGUI>();
        victoryScreen.SetActive(false);
        var winCondition = player.AddComponent<GameWinCondition>();
        winCondition._victoryScreen = victoryScreen;

        var blockSpawner = Make("Block Spawner", null, 0, 2);
        var repository = blockSpawner.AddComponent<BlockRepository>();
        repository.regularBlocks = new[] { new Sprite(), new Sprite() };
        repository.ladderBlocks = new[] { new Sprite() };
        blockSpawner.AddComponent<BlockSpawner>();

        var ufo = Make("UFO");
        var saucer = Make("Saucer", ufo);
        saucer.layer = LayerMask.NameToLayer("UFO");
        Drawn(saucer);
        saucer.AddComponent<BoxCollider2D>();
        saucer.AddComponent<LineRenderer>();
        var saucerScript = saucer.AddComponent<UnknownFlyingObjectControllerManagerScriptBehavior>();
        saucerScript.lineStart = Make("Line Start", saucer, 0, -0.5f).transform;
        var explosion = Make("Explosion");
        explosion.AddComponent<ParticleSystem>();
        saucerScript.explosidosi = Host.Template(explosion);
        var beam = Make("Beam", ufo);
        beam.AddComponent<ParticleSystem>();
        beam.AddComponent<UfoParticles>();
        Make("UFO Spawner").AddComponent<UfoSpawner>().ufoPrefab = Host.Template(ufo);

        var bell = Make("Bell", null, -19, 6);
        bell.tag = "Bell";
        bell.AddComponent<BoxCollider2D>().isTrigger = true;
        bell.AddComponent<Bell>()._gameWinCondition = winCondition;

        var background = Make("Background", null, 0, 0, 10);
        var parallax = background.AddComponent<ContinuousParallax>();
        Drawn(background).size = new Vector2(40, 10);
        parallax.movement = 0.5f;
        var clouds = Make("Clouds", null, 0, 6, 5);
        clouds.AddComponent<ScrollingSprite>();
        Drawn(Make("Cloud A", clouds));
        Drawn(Make("Cloud B", clouds, -1));
        var hills = Make("Hills", null, 0, -1, 5);
        hills.AddComponent<ParallaxChildren>();
        Drawn(Make("Far Hills", hills, 4, 1, 2));
        Drawn(Make("Near Hills", hills, 0, 0, 1));
        var balloon = Make("Balloon", null, 6, 5);
        var sine = balloon.AddComponent<Sine>();
        sine.offset = new Vector2(0.5f, 0.25f);
        sine.times = new Vector2(0.5f, 1);

        Make("Menu Keys").AddComponent<loadScene>();
    }
}
