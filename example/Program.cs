/*
 * Runs the game's scene frame by frame from typed input. Build assembles in code the camera, an
 * inactive holder of prefab objects, the player, three enemies and the Game, on a cleared engine.
 * Main then reads input lines, copies each into the static Input, and steps the engine in 1/60 s
 * frames for the line's duration. Every 30 frames Print reports the scene, finding every object it
 * shows through Live, so only objects active in the hierarchy appear. Build must run before the
 * first Engine.Step, since a step wakes and updates whatever sits in Engine.objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// The host's part: builds in code what the scene and the prefabs would hold, feeds typed input to the
/// stand-in engine and prints the scene every half simulated second.
/// </summary>
public static class Program
{
    /// <summary>
    /// Every frame is 1/60 s while Engine.FIXED_STEP is 0.02 s, so fixed steps fall in only some
    /// frames: after frame 1 time is 0.0167 s and none runs; after frame 2 it is 0.0333 s and one
    /// runs.
    /// </summary>
    public const float FRAME = 1 / 60f;

    /// <summary>Reads lines of "seconds horizontal vertical mouseX mouseY" and holds each input that long.</summary>
    public static void Main()
    {
        // Makes float.Parse read "0.5" with a dot and makes Print write numbers with dots,
        // whatever the machine's culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Build();
        int frames = 0;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Each token is parsed as a float; a line with fewer than five numbers throws on the
            // indexing below, and a token that is not a number throws in float.Parse.
            float[] values = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
            Input.axes["Horizontal"] = values[1];
            Input.axes["Vertical"] = values[2];
            // Screen pixels; Camera.ScreenToWorldPoint maps (400, 300) onto the camera's x and y,
            // 100 pixels to a unit.
            Input.mousePosition = new Vector3(values[3], values[4], 0);
            // The duration is rounded to whole frames: 0.5 s gives 30 steps, and anything under
            // half a frame gives none, so that line's input is overwritten by the next line before
            // it is ever seen.
            for (int i = (int)Math.Round(values[0] / FRAME); i > 0; i--)
            {
                Engine.Step(FRAME);
                // 30 frames is half a simulated second, so the printed times are 0.50, 1.00 and so
                // on.
                if (++frames % 30 == 0)
                {
                    Print(frames * FRAME);
                }
            }
        }
    }

    /// <summary>Builds the scene on an empty engine and returns its Game.</summary>
    public static Game Build()
    {
        // Empties objects, pending destroys, contacts and the clock so a second Build, as the
        // tests do, starts from time zero; Input is not touched.
        Engine.Clear();
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);

        // The holder is inactive, so its children are never live: they get no Awake or Update and
        // touch nothing. Instantiate copies one with no parent and activates the copy.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject impact = Child("Impact", prefabs);
        impact.AddComponent<Impact>();
        GameObject spore = Child("Spore", prefabs);
        // The copy made by Instantiate clones the component's fields, so every spore copy points
        // at this same impact prefab.
        spore.AddComponent<Projectile>().impactPrefab = impact;
        spore.AddComponent<CircleCollider2D>().isTrigger = true;
        spore.GetComponent<CircleCollider2D>().radius = 0.05f;
        GameObject baby = Child("BabyMushroom", prefabs);
        BabyMushroom babyMushroom = baby.AddComponent<BabyMushroom>();
        babyMushroom.damage = 30;
        babyMushroom.impactPrefab = impact;
        // Left solid, unlike the spore's trigger, so a baby touching an enemy gets
        // OnCollisionEnter2D unless the enemy's own collider is a trigger.
        baby.AddComponent<CircleCollider2D>().radius = 0.2f;
        GameObject gameText = Child("GameText", prefabs);
        gameText.AddComponent<TextMeshPro>();
        gameText.AddComponent<GameText>();

        GameObject player = new GameObject("Player");
        Player playerBehaviour = player.AddComponent<Player>();
        playerBehaviour.crosshair = new GameObject("Crosshair");
        playerBehaviour.bulletPrefab = spore;
        playerBehaviour.shootSound = new GameObject("ShootSound").AddComponent<AudioSource>();
        // One hit and one die source are shared by all three enemies; a play prints "sound
        // HitSound" or "sound DieSound".
        AudioSource hitSound = new GameObject("HitSound").AddComponent<AudioSource>();
        AudioSource dieSound = new GameObject("DieSound").AddComponent<AudioSource>();
        Vector3[] places = { new Vector3(1.5f, 1, 0), new Vector3(-3, 1, 0), new Vector3(7, -1, 0) };
        for (int i = 0; i < places.Length; i++)
        {
            GameObject enemy = new GameObject("Enemy" + (i + 1)) { tag = "Enemy" };
            enemy.transform.position = places[i];
            Enemy enemyBehaviour = enemy.AddComponent<Enemy>();
            enemyBehaviour.hitSound = hitSound;
            enemyBehaviour.dieSound = dieSound;
            enemyBehaviour.babyPrefab = baby;
            // Engine contacts skip an object whose Rigidbody2D has simulated off; an object with
            // no Rigidbody2D still counts.
            enemy.AddComponent<Rigidbody2D>();
            enemy.AddComponent<CircleCollider2D>().radius = 0.3f;
            // Child is called after the enemy is placed, so the child keeps the world origin and
            // its local offset becomes minus the enemy's place.
            GameObject alive = Child("Alive", enemy);
            SpriteAnimation walk = alive.AddComponent<SpriteAnimation>();
            walk.frames = new[] { new Sprite("walk0"), new Sprite("walk1"), new Sprite("walk2"), new Sprite("walk3") };
            walk.isActive = true;
            walk.hideWhenComplete = false;
            alive.AddComponent<SpriteRenderer>().sprite = walk.frames[0];
            GameObject dead = Child("Dead", enemy);
            dead.AddComponent<SpriteRenderer>().sprite = new Sprite("dead");
            dead.SetActive(false);
        }

        // Created last, so in each frame's Awake and update passes the Game comes after the player
        // and enemies, which follow object creation order.
        Game game = new GameObject("Game").AddComponent<Game>();
        game.player = player;
        game.gameTextPrefab = gameText;
        return game;
    }

    /// <summary>The live components of type T in the scene.</summary>
    public static IEnumerable<T> Live<T>() where T : Component
    {
        // Takes the first T on each live object; objects passed to Destroy stay listed until the
        // end of the frame that removes them.
        return Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null);
    }

    /// <summary>
    /// The new object starts at the origin and Transform.parent keeps its world place, so it then
    /// moves along with the parent.
    /// </summary>
    private static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// First() throws if no player is live.
    /// </summary>
    private static void Print(float time)
    {
        Player player = Live<Player>().First();
        Console.WriteLine($"t={time:0.00} player={Place(player.transform)} crosshair={Place(player.crosshair.transform)}");
        foreach (Enemy enemy in Live<Enemy>())
        {
            GameObject shown = enemy.isDead ? enemy.deadSpriteObj : enemy.aliveSpriteObj;
            Console.WriteLine($"  {enemy.gameObject.name} at {Place(enemy.transform)} health={enemy.health} {(enemy.isDead ? "dead" : "alive")}"
                + $" tint={Tint(enemy.spriteRenderer.color)} facing={enemy.aliveSpriteObj.transform.localScale.x}"
                + $" sprite={shown.GetComponent<SpriteRenderer>().sprite.name}");
        }
        foreach (BabyMushroom baby in Live<BabyMushroom>())
        {
            Console.WriteLine($"  baby mushroom at {Place(baby.transform)}");
        }
        foreach (GameText text in Live<GameText>())
        {
            Console.WriteLine($"  text \"{text.textmeshPro.text}\" color={Tint(text.textmeshPro.color)} at {Place(text.transform)}");
        }
        Console.WriteLine($"  spores={Live<Projectile>().Count()} impacts={Live<Impact>().Count()}");
    }

    /// <summary>
    /// World, not local, place, to two decimals.
    /// </summary>
    private static string Place(Transform transform) => $"({transform.position.x:0.00}, {transform.position.y:0.00})";
    private static string Tint(Color color) => $"({color.r:0.0}, {color.g:0.0}, {color.b:0.0}, {color.a:0.00})";
}
